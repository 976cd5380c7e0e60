/*
 * Uploads a stream to Firebase Storage under path/<new GUID>, so each upload gets its own object
 * name, and returns the string that the awaited PutAsync yields.
 */
using Firebase.Storage;
using System;
using System.IO;
using System.Threading.Tasks;

namespace DalnoLia.Dependencies
{
    public class FirebaseStorageHelper
    {
        public static async Task<string> saveFile(Stream file, string path)
        {
            return await new FirebaseStorage("your-project-id.appspot.com")
                               .Child(path)
                               .Child(Guid.NewGuid().ToString())
                               .PutAsync(file);
        }
    }
}

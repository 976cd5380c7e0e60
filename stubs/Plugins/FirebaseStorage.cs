// Stands in for FirebaseStorage.net: keeps uploaded files in a local folder (under the temp dir) and gives their file URL.
using System.IO;
using System.Threading.Tasks;

namespace Firebase.Storage
{
    public class FirebaseStorage
    {
        public FirebaseStorage(string storageBucket)
        {
            StorageBucket = storageBucket;
        }

        public string StorageBucket { get; }

        // The folder that holds the buckets' files.
        public static string Folder { get; set; } = Path.Combine(Path.GetTempPath(), "firebase-storage");

        public FirebaseStorageReference Child(string childRoot)
        {
            return new FirebaseStorageReference(Path.Combine(Folder, StorageBucket, childRoot));
        }
    }

    public class FirebaseStorageReference
    {
        private readonly string path;

        internal FirebaseStorageReference(string path)
        {
            this.path = path;
        }

        public FirebaseStorageReference Child(string name)
        {
            return new FirebaseStorageReference(Path.Combine(path, name));
        }

        public async Task<string> PutAsync(Stream stream)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var file = File.Create(path))
            {
                await stream.CopyToAsync(file);
            }
            return new System.Uri(path).AbsoluteUri;
        }
    }
}

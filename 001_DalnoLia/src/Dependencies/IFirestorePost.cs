/*
 * Declares post operations: reading all posts given an integer index, reading the latest posts,
 * and inserting, updating or deleting one post, each write returning a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DalnoLia.Models;

namespace DalnoLia.Dependencies
{
    public interface IFirestorePost
    {
        Task<List<PostFirebase>> ReadAllPosts(int index);
        Task<List<PostFirebase>> ReadTheLatestPosts();
        Task<bool> Insert(PostFirebase postFirebase);
        Task<bool> Update(PostFirebase postFirebase);
        Task<bool> Delete(PostFirebase postFirebase);
    }
}

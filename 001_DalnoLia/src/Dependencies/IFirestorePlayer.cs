/*
 * Declares player record operations: a read of all players that returns no data, and insert,
 * update and delete, each returning a bool.
 */
using DalnoLia.Models;
using System.Threading.Tasks;

namespace DalnoLia.Dependencies
{
    public interface IFirestorePlayer
    {
        Task ReadAllPlayers();
        Task<bool> Insert(PlayerFirebase playerFirebase);
        Task<bool> Update(PlayerFirebase playerFirebase);
        Task<bool> Delete(PlayerFirebase playerFirebase);
    }
}

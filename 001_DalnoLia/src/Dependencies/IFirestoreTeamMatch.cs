/*
 * Declares team match operations: a read of all team matches that returns no data, and insert,
 * update, presence-only update and delete, each taking the whole record and returning a bool.
 */
using DalnoLia.Models;
using System.Threading.Tasks;

namespace DalnoLia.Dependencies
{
    public interface IFirestoreTeamMatch
    {
        Task ReadAllTeamMatches();
        Task<bool> Insert(TeamMatchFirebase teamMatchFirebase);
        Task<bool> Update(TeamMatchFirebase teamMatchFirebase);
        Task<bool> UpdatePresence(TeamMatchFirebase teamMatchFirebase);
        Task<bool> Delete(TeamMatchFirebase teamMatchFirebase);
    }
}

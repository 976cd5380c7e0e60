/*
 * Declares a read keyed by a matchday string that returns no data, plus insert, update and delete
 * of one match record.
 */
using DalnoLia.Models;
using System.Threading.Tasks;

namespace DalnoLia.Dependencies
{
    public interface IFirestoreMatch
    {
        Task Read(string matchday);
        Task<bool> Insert(MatchFirebase matchFirebase);
        Task<bool> Update(MatchFirebase matchFirebase);
        Task<bool> Delete(MatchFirebase matchFirebase);
    }
}

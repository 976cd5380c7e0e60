/*
 * Declares reading one fan record by its id string, and inserting or updating a fan record.
 */
using DalnoLia.Models;
using System.Threading.Tasks;

namespace DalnoLia.Dependencies
{
    public interface IFirestoreFan
    {
        Task<FanFirebase> ReadTheFan(string id);
        Task<bool> Insert(FanFirebase fanFirebase);
        Task<bool> Update(FanFirebase fanFirebase);
    }
}

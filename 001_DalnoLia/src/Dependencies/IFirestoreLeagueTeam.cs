/*
 * Declares inserting a league team from a logo and a name, plus a read that returns no data.
 */
using System.Threading.Tasks;

namespace DalnoLia.Dependencies
{
    public interface IFirestoreLeagueTeam
    {
        Task<bool> Insert(string logo, string name);
        Task Read();
    }
}

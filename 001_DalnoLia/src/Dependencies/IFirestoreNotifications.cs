/*
 * Declares a parameterless notification read and a parameterless update; only the update returns a
 * result.
 */
using System.Threading.Tasks;

namespace DalnoLia.Dependencies
{
    public interface IFirestoreNotifications
    {
        Task Read();
        Task<bool> Update();
    }
}

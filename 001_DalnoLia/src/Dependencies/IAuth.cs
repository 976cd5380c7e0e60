/*
 * Declares email-and-password registration and login, plus queries for the current sign-in state
 * and user id.
 */
using System.Threading.Tasks;

namespace DalnoLia.Dependencies
{
    public interface IAuth
    {
        Task<bool> RegisterUser(string email, string password);

        Task<bool> LoginUser(string email, string password);

        bool IsAuthenticated();

        string GetCurrentUserId();
    }
}

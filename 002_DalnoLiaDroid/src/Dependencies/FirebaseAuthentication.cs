using System.Threading.Tasks;
using Android.Gms.Extensions;
using Firebase.Auth;
using DalnoLia.Dependencies;

[assembly: Xamarin.Forms.Dependency(typeof(DalnoLia.Droid.Dependencies.FirebaseAuthentication))]
namespace DalnoLia.Droid.Dependencies
{
    /// <summary>
    /// E-mail and password accounts on Firebase Auth. A failed registration or sign-in throws the
    /// Firebase exception, which the Auth facade shows.
    /// </summary>
    public class FirebaseAuthentication : IAuth
    {
        public async Task<bool> RegisterUser(string email, string password)
        {
            await FirebaseAuth.Instance.CreateUserWithEmailAndPassword(email, password);
            return true;
        }

        public async Task<bool> LoginUser(string email, string password)
        {
            await FirebaseAuth.Instance.SignInWithEmailAndPassword(email, password);
            return true;
        }

        public bool IsAuthenticated()
        {
            return FirebaseAuth.Instance.CurrentUser != null;
        }

        public string GetCurrentUserId()
        {
            return FirebaseAuth.Instance.CurrentUser?.Uid;
        }
    }
}

using System.Threading.Tasks;

namespace DalnoLia.Dependencies
{
    /// <summary>
    /// Outcome of checking a stored Apple user id, as returned by the sign-in service.
    /// </summary>
    public enum AppleSignInCredentialState
    {
        Authorized,
        Revoked,
        NotFound,
        Unknown
    }

    /// <summary>
    /// Platform-specific Sign in with Apple; check IsAvailable before calling the other members.
    /// </summary>
    public interface IAppleSignInService
    {
        /// <summary>
        /// Indicates whether or not Sign In With Apple is available.
        /// </summary>
        bool IsAvailable { get; }

        /// <summary>
        /// Get the status of a specified SignInWithApple userId.
        /// </summary>
        Task<AppleSignInCredentialState> GetCredentialStateAsync(string userId);

        /// <summary>
        /// Starts Sign in with Apple.
        /// </summary>
        Task<AppleAccount> SignInAsync();
    }
}

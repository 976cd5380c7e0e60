using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using DalnoLia.Dependencies;

[assembly: Xamarin.Forms.Dependency(typeof(DalnoLia.Droid.Dependencies.AppleSignInService))]
namespace DalnoLia.Droid.Dependencies
{
    /// <summary>
    /// Sign in with Apple through Apple's web sign-in page, as it is offered on Android. A closed page
    /// gives no account (null).
    /// </summary>
    public class AppleSignInService : IAppleSignInService
    {
        static readonly Uri AuthorizeUrl = new Uri("https://appleid.apple.com/auth/authorize?response_type=code%20id_token&scope=name%20email&response_mode=form_post");
        static readonly Uri CallbackUrl = new Uri("dalnolia://");

        public bool IsAvailable => true;

        /// <summary>
        /// The web sign-in keeps no credential on the device, so its state is unknown.
        /// </summary>
        public Task<AppleSignInCredentialState> GetCredentialStateAsync(string userId)
        {
            return Task.FromResult(AppleSignInCredentialState.Unknown);
        }

        public async Task<AppleAccount> SignInAsync()
        {
            try
            {
                var result = await WebAuthenticator.AuthenticateAsync(AuthorizeUrl, CallbackUrl);
                return new AppleAccount
                {
                    Token = result.IdToken,
                    Email = result.Get("email"),
                    Name = result.Get("name"),
                    UserId = result.Get("user_id")
                };
            }
            catch (TaskCanceledException)
            {
                return null;
            }
        }
    }
}

// Stands in for Sign in with Apple on Android (Xamarin.Essentials' WebAuthenticator on Apple's sign-in page): canceled unless a caller set an account.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class WebAuthenticator
    {
        // What the sign-in page answers; null: the user closes it.
        public static WebAuthenticatorResult Account { get; set; }

        public static Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            var account = Account;
            return account == null ? Task.FromCanceled<WebAuthenticatorResult>(new CancellationToken(true)) : Task.FromResult(account);
        }
    }

    public class WebAuthenticatorResult
    {
        public WebAuthenticatorResult(IDictionary<string, string> properties)
        {
            Properties = new Dictionary<string, string>(properties);
        }

        public Dictionary<string, string> Properties { get; }

        public string IdToken => Get("id_token");

        public string Get(string key) => Properties.TryGetValue(key, out var value) ? value : null;
    }
}

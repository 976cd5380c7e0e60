// Stands in for Plugin.GoogleClient: a plain sign-in service that signs in the account a caller set, else reports Canceled.
using System;
using System.Threading.Tasks;
using Plugin.GoogleClient.Shared;

namespace Plugin.GoogleClient.Shared
{
    public class GoogleUser
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Email { get; set; }

        public Uri Picture { get; set; }
    }
}

namespace Plugin.GoogleClient
{
    public enum GoogleActionStatus
    {
        Canceled,
        Unauthorized,
        Completed,
        Error
    }

    public class GoogleClientResultEventArgs<T> : EventArgs
    {
        public GoogleClientResultEventArgs(T data, GoogleActionStatus status, string msg = "")
        {
            Data = data;
            Status = status;
            Message = msg;
        }

        public T Data { get; }

        public GoogleActionStatus Status { get; }

        public string Message { get; }
    }

    public interface IGoogleClientManager
    {
        event EventHandler<GoogleClientResultEventArgs<GoogleUser>> OnLogin;

        Task<GoogleClientResultEventArgs<GoogleUser>> LoginAsync();

        void Logout();
    }

    public static class CrossGoogleClient
    {
        // The Google account on the device that the user picks when signing in; null: the user cancels.
        public static GoogleUser Account { get; set; }

        public static IGoogleClientManager Current { get; } = new GoogleSignIn();
    }

    public class GoogleSignIn : IGoogleClientManager
    {
        public event EventHandler<GoogleClientResultEventArgs<GoogleUser>> OnLogin;

        public GoogleUser CurrentUser { get; private set; }

        public Task<GoogleClientResultEventArgs<GoogleUser>> LoginAsync()
        {
            // This stub signs in CrossGoogleClient.Account at once, with no account chooser,
            // unlike the plugin, which asks the user to pick an account. A null Account gives
            // Canceled.
            CurrentUser = CrossGoogleClient.Account;
            var result = CurrentUser != null
                ? new GoogleClientResultEventArgs<GoogleUser>(CurrentUser, GoogleActionStatus.Completed, "Login successful")
                : new GoogleClientResultEventArgs<GoogleUser>(null, GoogleActionStatus.Canceled, "Login canceled");
            OnLogin?.Invoke(this, result);
            return Task.FromResult(result);
        }

        public void Logout()
        {
            CurrentUser = null;
        }
    }
}

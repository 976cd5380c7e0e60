// Stands in for Plugin.FacebookClient: a plain sign-in service that gives the data of the account a caller set, else reports Canceled.
using System;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Plugin.FacebookClient
{
    public enum FacebookActionStatus
    {
        Canceled,
        Completed
    }

    public class FBEventArgs<T> : EventArgs
    {
        public FBEventArgs(T data, FacebookActionStatus status, string msg = "")
        {
            Data = data;
            Status = status;
            Message = msg;
        }

        public T Data { get; }

        public FacebookActionStatus Status { get; }

        public string Message { get; }
    }

    public interface IFacebookClient
    {
        bool IsLoggedIn { get; }

        event EventHandler<FBEventArgs<string>> OnUserData;

        Task<FBEventArgs<string>> RequestUserDataAsync(string[] fields, string[] permissions);

        void Logout();
    }

    public static class CrossFacebookClient
    {
        // The Facebook account that signs in, as its Graph fields (id, email, first_name, picture...); null: the user cancels.
        public static JObject Account { get; set; }

        public static IFacebookClient Current { get; } = new FacebookSignIn();
    }

    public class FacebookSignIn : IFacebookClient
    {
        public bool IsLoggedIn { get; private set; }

        public event EventHandler<FBEventArgs<string>> OnUserData;

        // Answers with the id and the requested fields the account has ("picture.width(210)" asks for "picture").
        public Task<FBEventArgs<string>> RequestUserDataAsync(string[] fields, string[] permissions)
        {
            var account = CrossFacebookClient.Account;
            FBEventArgs<string> result;
            if (account == null)
            {
                result = new FBEventArgs<string>(null, FacebookActionStatus.Canceled, "User cancelled facebook login");
            }
            else
            {
                IsLoggedIn = true;
                var data = new JObject { ["id"] = account["id"] };
                foreach (var name in fields.Select(f => f.Split('.', '{')[0]).Where(n => account[n] != null))
                {
                    data[name] = account[name];
                }
                result = new FBEventArgs<string>(data.ToString(), FacebookActionStatus.Completed);
            }
            OnUserData?.Invoke(this, result);
            return Task.FromResult(result);
        }

        public void Logout()
        {
            IsLoggedIn = false;
        }
    }
}

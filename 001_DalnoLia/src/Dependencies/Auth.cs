/*
 * The Google and Facebook helpers fetch the provider profile, copy it into the static User fields,
 * and then call Auth.RegisterUser with the provider name as the password. Auth wraps the platform
 * IAuth service. If registration throws, it tries logging in with each provider name in turn, so a
 * returning social user reaches the login path instead. Success is announced through the
 * MessagingCenter messages "successfullyRegistered" or "successfullyAuthenticated", sent from
 * Application.Current, and User.ID is read back from the platform service after each success. The
 * remaining classes are data shapes, and FacebookProfile, Picture and Data are the targets for the
 * Facebook JSON.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DalnoLia.Models;
using Plugin.GoogleClient;
using Plugin.FacebookClient;
using Xamarin.Forms;
using Newtonsoft.Json;
using DalnoLia.Views;
using System.Net.Http;

namespace DalnoLia.Dependencies
{
    public static class Auth
    {

        /// <summary>
        /// Resolved once, when the type is first used, so the platform IAuth implementation must be
        /// registered with DependencyService before then.
        /// </summary>
        public static IAuth auth = DependencyService.Get<IAuth>();

        /// <summary>
        /// On success it stores the credentials and the new ID and notifies listeners. A false
        /// result without an exception returns false and shows no alert.
        /// </summary>
        public static async Task<bool> RegisterUser(string email, string password)
        {
            try
            {
                if (await auth.RegisterUser(email, password))
                {
                    User.password = password;
                    User.email = email;
                    User.ID = GetCurrentUserId();
                    MessagingCenter.Send((object)Application.Current, "successfullyRegistered");
                    return true;
                }

            }
            catch (Exception ex)
            {

                // Any registration exception leads to login attempts with "Google", then
                // "Facebook", then "AppleLogin". The first one that succeeds sets User.password to
                // that name. LoginUser shows no alert for these three names, so failed attempts
                // stay silent.
                if(await LoginUser(email, "Google"))
                {
                    User.password = "Google";
                    User.email = email;
                    User.ID = GetCurrentUserId();
                    MessagingCenter.Send((object)Application.Current, "successfullyAuthenticated");


                    return true;
                }
                else if (await LoginUser(email, "Facebook"))
                {
                    User.password = "Facebook";
                    User.email = email;
                    User.ID = GetCurrentUserId();

                    MessagingCenter.Send((object)Application.Current, "successfullyAuthenticated");

                    return true;
                }
                else if (await LoginUser(email, "AppleLogin"))
                {
                    User.password = "AppleLogin";
                    User.email = email;
                    User.ID = GetCurrentUserId();

                    
                    MessagingCenter.Send((object)Application.Current, "successfullyAuthenticated");
                    return true;
                }
                // The original registration error is shown only after all three provider logins
                // have failed.
                await Application.Current.MainPage.DisplayAlert("Error", ex.Message, "Ok");
                return false;

            }
            return false;
        }


        /// <summary>
        /// Returns true and refreshes User.ID only when the platform login succeeds. Both a false
        /// result and an exception give false.
        /// </summary>
        public static async Task<bool> LoginUser(string email, string password)
        {
            try
            {
                if (await auth.LoginUser(email, password))
                {
                    User.ID = GetCurrentUserId();
                    return true;
                };

            }

            catch (Exception ex)
            {

                // Error dialogs are shown only for ordinary passwords, so the silent provider-name
                // attempts made by RegisterUser don't raise dialogs.
                if (password != "Facebook" && password != "Google" && password !="AppleLogin")
                {

                    await Application.Current.MainPage.DisplayAlert("Error", ex.Message, "Ok");
                }
                return false;
            }
            return false;

        }
        public static bool IsAuthenticated()
        {
            return auth.IsAuthenticated();
        }

        public static string GetCurrentUserId()
        {
            return auth.GetCurrentUserId();
        }

    }
    public class GoogleAuthentication
    {
        /// <summary>
        /// Logs out any earlier Google session, attaches UserLoginDelegate, then starts the login.
        /// The rest of the flow continues in the handler.
        /// </summary>
        public static async Task LoginGoogleAsync()
        {
            try
            {
                
                var _googleService = CrossGoogleClient.Current;
                try
                {
                    // The logout has its own try, so a logout failure does not stop the login from
                    // starting.
                    _googleService.Logout();
                }
                catch { }
                _googleService.OnLogin += UserLoginDelegate;
                await _googleService.LoginAsync();
            }
            catch
            {
                await Application.Current.MainPage.DisplayAlert("Błąd!", "Nie udało się zalogować!", "Ok");
            }
        }


        /// <summary>
        /// An async void event handler that turns a completed Google login into a registration
        /// attempt, and reports the other statuses with an alert.
        /// </summary>
        static async void UserLoginDelegate(object sender, GoogleClientResultEventArgs<Plugin.GoogleClient.Shared.GoogleUser> e)
        {
            switch (e.Status)
            {
                case Plugin.GoogleClient.GoogleActionStatus.Completed:
                    var profile = new NetworkAuthData
                    {
                        Id = e.Data.Id,
                        Email = e.Data.Email,
                        Picture = e.Data.Picture.AbsoluteUri,
                        Name =e.Data.Name
                    };
                    User.profileImage = profile.Picture;
                    // Replaces the size suffix with =s210. For example, a picture URL ending
                    // "abc=s96-c" becomes "abc=s210", cut at the first "=s".
                    if (User.profileImage.Contains("=s"))
                    {
                        User.profileImage = User.profileImage.Substring(0, User.profileImage.IndexOf("=s")) + "=s210";
                    }
                    User.email = profile.Email;
                    User.name = profile.Name;
                    // Email and name are set before the call, so they are already filled when the
                    // registration messages go out. The returned bool is discarded.
                    _ = await Auth.RegisterUser(profile.Email, "Google");

                    break;
                case Plugin.GoogleClient.GoogleActionStatus.Canceled:
                    await Application.Current.MainPage.DisplayAlert("Google Auth", "Canceled", "OK");
                    break;
                case Plugin.GoogleClient.GoogleActionStatus.Error:
                    await Application.Current.MainPage.DisplayAlert("Google Auth", "Error", "OK");
                    break;
                case Plugin.GoogleClient.GoogleActionStatus.Unauthorized:
                    await Application.Current.MainPage.DisplayAlert("Google Auth", "Unauthorized", "OK");
                    break;
            }

            // Detaching after every status stops repeated logins from stacking handlers on the
            // shared client.
            CrossGoogleClient.Current.OnLogin -= UserLoginDelegate;
        }
    }
    public class FacebookAuthentication
    {
        /// <summary>
        /// Logs out any current Facebook session, attaches UserDataDelegate, then requests the
        /// profile fields together with the email permission.
        /// </summary>
        public static async Task LoginFacebookAsync()
        {
            try
            {
                var _facebookService = CrossFacebookClient.Current;
                if (_facebookService.IsLoggedIn)
                {
                    _facebookService.Logout();
                }
                _facebookService.OnUserData += UserDataDelegate;

                // The picture is requested at width 210, the same size the Google path asks for.
                string[] fbRequestFields = { "email", "first_name", "gender", "last_name", "picture.width(210)" };
                string[] fbPermisions = { "email" };

                await _facebookService.RequestUserDataAsync(fbRequestFields, fbPermisions);
            }
            catch { }
        }

        /// <summary>
        /// Acts only on a Completed status, where e.Data holds the profile JSON. Every exception is
        /// swallowed.
        /// </summary>
        static async void UserDataDelegate(object sender, FBEventArgs<string> e)
        {
            try
            {
                switch (e.Status)
                {
                    case Plugin.FacebookClient.FacebookActionStatus.Completed:
                        // The profile JSON is deserialized on a thread-pool thread.
                        var facebookProfile =

                            await System.Threading.Tasks.Task.Run(() => JsonConvert.DeserializeObject<FacebookProfile>(e.Data));

                        var data = new NetworkAuthData
                        {
                            Email = facebookProfile.Email,
                            Name = facebookProfile.FirstName + " " + facebookProfile.LastName,
                            Id = facebookProfile.Id,
                            Picture = facebookProfile.Picture.Data.Url
                        };
                        User.profileImage = data.Picture;
                        User.email = data.Email;
                        User.name = data.Name;
                      
                        _ = await Auth.RegisterUser(facebookProfile.Email, "Facebook");


                        break;
                }

                // The handler detaches itself after the switch, whatever the status was.
                CrossFacebookClient.Current.OnUserData -= UserDataDelegate;
            }
            catch { }
        }
    }
    public class AppleAccount
    {
        public string Email { get; set; }
        public string Name { get; set; }
        public string Token { get; set; }
        public string RealUserStatus { get; set; }
        public string UserId { get; set; }
    }
    public class AuthNetwork
    {
        public string Name { get; set; }
        public string Icon { get; set; }
        public string Background { get; set; }
        public string Foreground { get; set; }
    }
    /// <summary>
    /// The Facebook picture payload. is_silhouette is mapped explicitly, and the other properties
    /// rely on Json.NET's case-insensitive name matching.
    /// </summary>
    public class Data
    {
        [JsonProperty("is_silhouette")]
        public bool IsSilhouette { get; set; }
        public int Height { get; set; }
        public string Url { get; set; }
        public int Width { get; set; }
    }

    public class Picture
    {
        public Data Data { get; set; }
    }

    /// <summary>
    /// The fields returned for the Facebook user-data request. The snake_case names are mapped by
    /// attribute.
    /// </summary>
    public class FacebookProfile
    {
        public string Email { get; set; }
        public string Id { get; set; }
        public Picture Picture { get; set; }
        [JsonProperty("last_name")]
        public string LastName { get; set; }

        [JsonProperty("first_name")]
        public string FirstName { get; set; }


    }
    /// <summary>
    /// A provider-neutral profile. The Google and Facebook handlers fill Id, Email, Name and
    /// Picture.
    /// </summary>
    public class NetworkAuthData
    {

        public string Id { get; set; }
        public string Email { get; set; }
        public string Name { get; set; }
        public string Logo { get; set; }

        public string Picture { get; set; }
        public string Background { get; set; }
        public string Foreground { get; set; }

    }

}

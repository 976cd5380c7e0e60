/*
 * Forwards notification topic subscribe and unsubscribe calls for an id to the platform
 * INativeFunctions service, resolved once through DependencyService.
 */
using Xamarin.Essentials;
using DalnoLia.Models;
using static DalnoLia.Models.Constants;
using Xamarin.Forms;

namespace DalnoLia.Dependencies
{
    public class NativeFunctions
    {
        private static INativeFunctions dependencies = DependencyService.Get<INativeFunctions>();
        public static void UnsubscribeUserFromNotifications(string id)
        {
            dependencies.UnsubscribeUserFromNotifications(id);
        }


        public static void SubscribeUserToNotifications(string id)
        {
            dependencies.SubscribeUserToNotifications(id);
        }
    }
}

/*
 * Declares platform hooks that subscribe or unsubscribe a user, given by id, from notifications.
 */
namespace DalnoLia.Dependencies
{
    public interface INativeFunctions
    {
        void UnsubscribeUserFromNotifications(string id);
        void SubscribeUserToNotifications(string id);
    }
}

/*
 * Picks UserChatted when the bound MessageFirebase's AuthorID equals the signed-in User.ID, and
 * SomebodyChatted for everyone else's messages.
 */
using Xamarin.Forms;
using DalnoLia.Models;

namespace DalnoLia.Converters
{
    public class ChatSelector : DataTemplateSelector
    {
        public DataTemplate UserChatted { get; set; }
        public DataTemplate SomebodyChatted { get; set; }



        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if((item as MessageFirebase).AuthorID ==User.ID)
            {
                return UserChatted;
            }
            return SomebodyChatted;
        }

    }
}

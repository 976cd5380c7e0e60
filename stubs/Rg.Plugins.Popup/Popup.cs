// Stands in for Rg.Plugins.Popup: popup pages open on the modal stack of the current page's navigation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static Contracts.IPopupNavigation Instance { get; } = new PopupNavigationImpl();
    }

    internal class PopupNavigationImpl : Contracts.IPopupNavigation
    {
        private readonly List<PopupPage> popupStack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => popupStack;

        private static INavigation Navigation => Application.Current.MainPage.Navigation;

        public async Task PushAsync(PopupPage page, bool animate = true)
        {
            if (popupStack.Contains(page))
            {
                throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
            }
            popupStack.Add(page);
            // This stub pushes the popup onto the main page's modal stack, unlike
            // Rg.Plugins.Popup, which shows popups on its own layer outside Navigation.ModalStack.
            await Navigation.PushModalAsync(page, animate);
        }

        public async Task PopAsync(bool animate = true)
        {
            if (popupStack.Count == 0)
            {
                throw new IndexOutOfRangeException("No Page in PopupStack");
            }
            var page = popupStack[popupStack.Count - 1];
            popupStack.Remove(page);
            if (Navigation.ModalStack.LastOrDefault() == page)
            {
                await Navigation.PopModalAsync(animate);
            }
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    /// <summary>
    /// This class is empty here; the library's class adds PushPopupAsync and PopPopupAsync to
    /// INavigation.
    /// </summary>
    public static class NavigationExtension
    {
    }
}

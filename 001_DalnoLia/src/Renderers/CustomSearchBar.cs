using Xamarin.Forms;

namespace DalnoLia.Renderers
{
    /// <summary>
    /// Empty subclass marking the member search bar.
    /// </summary>
    public class CustomSearchBar : SearchBar
    {
    }
}

using Xamarin.Forms;

namespace DalnoLia.Renderers
{
    /// <summary>
    /// Empty subclass marking the league table list.
    /// </summary>
    public class AdvancedListView : ListView
    {
    }
}

using Xamarin.Forms;

namespace DalnoLia.Renderers
{
    /// <summary>
    /// Empty subclass marking the message box editor.
    /// </summary>
    public class CustomEditor2 : Editor
    {
    }
}

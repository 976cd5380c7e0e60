using Xamarin.Forms;

namespace DalnoLia.Renderers
{
    /// <summary>
    /// Empty subclass marking the editors styled app-wide (App.xaml) and drawn without an underline by the Android renderer.
    /// </summary>
    public class CustomEditor : Editor
    {
    }
}

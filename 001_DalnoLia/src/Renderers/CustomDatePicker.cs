using Xamarin.Forms;

namespace DalnoLia.Renderers
{
    /// <summary>
    /// Empty subclass marking the date pickers drawn without a background by the Android renderer.
    /// </summary>
    public class CustomDatePicker : DatePicker
    {
    }
}

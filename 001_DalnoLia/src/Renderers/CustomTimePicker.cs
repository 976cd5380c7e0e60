using Xamarin.Forms;

namespace DalnoLia.Renderers
{
    /// <summary>
    /// Empty subclass marking the training time picker.
    /// </summary>
    public class CustomTimePicker : TimePicker
    {
    }
}

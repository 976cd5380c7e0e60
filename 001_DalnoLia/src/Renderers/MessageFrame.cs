using Xamarin.Forms;

namespace DalnoLia.Renderers
{
    /// <summary>
    /// Empty subclass marking the frame that holds the message box.
    /// </summary>
    public class MessageFrame : Frame
    {
    }
}

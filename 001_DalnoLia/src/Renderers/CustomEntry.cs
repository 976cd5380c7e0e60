/*
 * Declares an empty subclass of the Xamarin.Forms Entry control, adding no members or behavior.
 */
using Xamarin.Forms;

namespace DalnoLia.Renderers
{
    public class CustomEntry : Entry
    {
    }
}

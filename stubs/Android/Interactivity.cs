// Stands in for the Xamarin.Forms.Interactivity library, which the head imports and does not call: its namespace.
namespace Xamarin.Forms.Interactivity
{
    public static class Interaction
    {
    }
}

using DalnoLia.Controls;
using DalnoLia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
    public partial class PostPage : ContentPage
    {
    }
}

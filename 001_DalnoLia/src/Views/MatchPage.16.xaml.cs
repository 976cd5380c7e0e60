using DalnoLia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Windows.Input;
using DalnoLia.ViewModels;
using DalnoLia.Controls;
using System.Collections.ObjectModel;
using FFImageLoading.Forms;

namespace DalnoLia.Views
{
    public partial class MatchPage : ContentPage
    {
        public MatchPage()
        {
            InitializeComponent();

            LoadData(matchResources);
        }
        void LoadData(ObservableCollection<MatchEvent> _matchResources)
        {
            // A null collection leaves the existing children untouched rather than clearing them.
            if (_matchResources != null)
            {
                // Clearing first makes LoadData repeatable: calling it again rebuilds the list
                // instead of appending duplicate event cards.
                matchStackLayout.Children.Clear();
                foreach (var e in _matchResources)
                {
                    // Spacing 0 keeps each caption directly beneath its photo.
                    matchStackLayout.Children.Add(
                        new StackLayout
                        {
                            Spacing=0,

                            Children =
                        {

                             new CachedImage
                            {
                                // -1 is the unset value for HeightRequest, so on idioms other than
                                // phone or tablet (desktop, TV, watch) the image falls back to its
                                // natural layout height.
                                HeightRequest=Device.Idiom==TargetIdiom.Phone ? 14 : (Device.Idiom==TargetIdiom.Tablet ? 24 : -1),
                                Source=e.Image
                            },


                        new Label{
                        FontFamily="MainFontBold",
                        HorizontalOptions=LayoutOptions.Center,
                        FontSize=Device.Idiom==TargetIdiom.Phone ? 12 : (Device.Idiom==TargetIdiom.Tablet ? 21 : -1),
                        Text= e.ShortContent
                        },
                        }
                        }
                        );
                }
            }
        }
    }
}

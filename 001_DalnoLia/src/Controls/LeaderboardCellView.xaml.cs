using DalnoLia.Models;
using DalnoLia.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeaderboardCellView : Grid
    {
        /// <summary>
        /// Defaults to null and flows one way, from source to this view.
        /// </summary>
        public static readonly BindableProperty SingleCellProperty =
             BindableProperty.Create(propertyName: "SingleCell",
                                     returnType: typeof(LeaderboardCell),
                                     declaringType: typeof(LeaderboardCellView),
                                     defaultValue: null,
                                     defaultBindingMode: BindingMode.OneWay);

        public LeaderboardCellView()
        {
            InitializeComponent();
        }

        public LeaderboardCell SingleCell
        {
            get => (LeaderboardCell)GetValue(LeaderboardCellView.SingleCellProperty);
            set => SetValue(LeaderboardCellView.SingleCellProperty, value);
        }

        /// <summary>
        /// Async void because it is an event handler: an exception thrown by the push is not
        /// returned to the caller.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            // Requires SingleCell to be set; with the null default, reading Player throws. The
            // details page opens modally over the app's navigation stack: a view inside a list's
            // ViewCell has no navigation of its own.
            await Application.Current.MainPage.Navigation.PushModalAsync(new PlayerDetailsPage(SingleCell.Player));
        }
    }
}

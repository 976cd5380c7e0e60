/*
 * Displays one match as a card: assigning the Match bindable property runs OnPropertyChanged,
 * which copies the match's logos, team names, score, date and time into the child views declared
 * in the XAML.
 */
using DalnoLia.Helpers;
using DalnoLia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LeagueMatchCard : Xamarin.Forms.PancakeView.PancakeView
    {
        /// <summary>
        /// Defaults to null and binds two-way.
        /// </summary>
        public static readonly BindableProperty MatchProperty =
            BindableProperty.Create("Match", typeof(MatchFirebase), typeof(LeagueMatchCard), null, BindingMode.TwoWay);
        public LeagueMatchCard()
        {
            InitializeComponent();
        }
        public MatchFirebase Match
        {
            get => (MatchFirebase)GetValue(MatchProperty);
            set => SetValue(MatchProperty, value);
        }
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // A null Match throws at the first read and is caught, leaving every view unchanged.
            try
            {
                // Only a change to Match refreshes the views; other property changes pass through
                // to the base.
                if (propertyName == MatchProperty.PropertyName)
                {
                    HostLogo.Source = Match.HostLogo;
                    GuestLogo.Source = Match.GuestLogo;
                    HostName.Text = Match.Host;
                    GuestName.Text = Match.Guest;
                    Score.Text = HelpFunctions.ConvertScore(null, Match);
                    Date.Text = Match.Date;
                    Time.Text = Match.Time;
                }
            }
            catch
            {

            }
        }
    }
}

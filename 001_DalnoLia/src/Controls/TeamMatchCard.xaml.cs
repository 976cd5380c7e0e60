/*
 * A card view for one team match: assigning the bindable TeamMatch property triggers
 * OnPropertyChanged, which copies the match's logos, team names, match type, score, date, time and
 * new flag into the card's named child views.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalnoLia.Models;
using DalnoLia.Helpers;


namespace DalnoLia.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeamMatchCard : Xamarin.Forms.PancakeView.PancakeView
    {
        /// <summary>
        /// Defaults to null, so the child views are filled only once a match is assigned.
        /// </summary>
        public static readonly BindableProperty TeamMatchProperty = BindableProperty.Create(propertyName: "TeamMatch", returnType: typeof(TeamMatchFirebase), declaringType: typeof(TeamMatchCard), defaultValue: null);

        public TeamMatchCard()
        {
            InitializeComponent();
        }

        public TeamMatchFirebase TeamMatch
        {
            get { return (TeamMatchFirebase)GetValue(TeamMatchProperty); }
            set { SetValue(TeamMatchProperty, value); }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            try
            {
                if (propertyName == TeamMatchProperty.PropertyName)
                {
                    // A null TeamMatch throws on this first read, and the empty catch then leaves
                    // every view with its earlier content.
                    HostLogo.Source = TeamMatch.HostLogo;
                    GuestLogo.Source = TeamMatch.GuestLogo;
                    HostName.Text = TeamMatch.Host;
                    GuestName.Text = TeamMatch.Guest;
                    MatchType.Text = TeamMatch.MatchType;
                    Score.Text = HelpFunctions.ConvertScore(TeamMatch);
                    Date.Text = TeamMatch.DateString;
                    Time.Text = TeamMatch.TimeString;
                    IsNew.IsVisible = TeamMatch.IsNew;
                }
            }
            catch { }
        }
    }
}

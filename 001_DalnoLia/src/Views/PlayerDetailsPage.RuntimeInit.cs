/*
 * Builds the player details page at runtime: it loads the page's XAML markup into this instance
 * and then looks up each named element so the code-behind can reach it through members of the same
 * name. It also supplies a training list item template whose rows show a TrainingCard for one
 * training and send that training to the page's OpenTrainingsDetails command when tapped. The
 * template's command binding reads PlayerPage, so __InitComponentRuntime must have run before any
 * rows are built from the template.
 */
using HtmlAgilityPack;
using DalnoLia.Controls;
using DalnoLia.Converters;
using DalnoLia.Models;
using DalnoLia.Renderers;
using Microcharts;
using SkiaSharp;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace DalnoLia.Views
{
	public partial class PlayerDetailsPage : ContentPage
    {
		/// <summary>
		/// Wires up the page in two steps, and the order matters: the visual tree is built first,
		/// then each element is looked up by its x:Name in that tree.
		/// </summary>
		private void __InitComponentRuntime()
		{
			// Parses the XAML tied to PlayerDetailsPage and builds its elements on this instance;
			// every FindByName call below searches the name scope this creates, so they must come
			// after it.
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::DalnoLia.Views.PlayerDetailsPage));
			// The page's own named root is kept separately because TrainingItemTemplate uses it as
			// the binding source for the row tap command.
			PlayerPage = this.FindByName<global::Xamarin.Forms.ContentPage>("PlayerPage");
			Loading = this.FindByName<global::Xamarin.Forms.ActivityIndicator>("Loading");
			ScrollV = this.FindByName<global::Xamarin.Forms.StackLayout>("ScrollV");
			StatisticsView = this.FindByName<global::Xamarin.Forms.Grid>("StatisticsView");
			Name = this.FindByName<global::Xamarin.Forms.Label>("Name");
			Surname = this.FindByName<global::Xamarin.Forms.Label>("Surname");
			Number = this.FindByName<global::Xamarin.Forms.Label>("Number");
			Position = this.FindByName<global::Xamarin.Forms.Label>("Position");
			PlayerImage = this.FindByName<global::DalnoLia.Controls.CircleImage>("PlayerImage");
			NumberOfMatches = this.FindByName<global::Xamarin.Forms.Label>("NumberOfMatches");
			NumberOfMatchesLabel = this.FindByName<global::Xamarin.Forms.Label>("NumberOfMatchesLabel");
			// The circular progress bars come from the Xamarin.Forms.Controls namespace, not from
			// the DalnoLia.Controls import, so they are requested with that full type name.
			NumberOfMatchesProgressBar = this.FindByName<global::Xamarin.Forms.Controls.CircularProgressBar>("NumberOfMatchesProgressBar");
			NumberOfMatchesInSquad = this.FindByName<global::Xamarin.Forms.Label>("NumberOfMatchesInSquad");
			NumberOfMatchesInSquadLabel = this.FindByName<global::Xamarin.Forms.Label>("NumberOfMatchesInSquadLabel");
			NumberOfMatchesInSquadProgressBar = this.FindByName<global::Xamarin.Forms.Controls.CircularProgressBar>("NumberOfMatchesInSquadProgressBar");
			NumberOfMinutes = this.FindByName<global::Xamarin.Forms.Label>("NumberOfMinutes");
			NumberOfMinutesLabel = this.FindByName<global::Xamarin.Forms.Label>("NumberOfMinutesLabel");
			NumberOfMinutesProgressBar = this.FindByName<global::Xamarin.Forms.Controls.CircularProgressBar>("NumberOfMinutesProgressBar");
			NumberOfMatchesFromBench = this.FindByName<global::Xamarin.Forms.Label>("NumberOfMatchesFromBench");
			NumberOfMatchesFromBenchLabel = this.FindByName<global::Xamarin.Forms.Label>("NumberOfMatchesFromBenchLabel");
			NumberOfMatchesFromBenchProgressBar = this.FindByName<global::Xamarin.Forms.Controls.CircularProgressBar>("NumberOfMatchesFromBenchProgressBar");
			NumberOfGoals = this.FindByName<global::Xamarin.Forms.Label>("NumberOfGoals");
			NumberOfAssists = this.FindByName<global::Xamarin.Forms.Label>("NumberOfAssists");
			NumberOfYellowCards = this.FindByName<global::Xamarin.Forms.Label>("NumberOfYellowCards");
			NumberOfRedCards = this.FindByName<global::Xamarin.Forms.Label>("NumberOfRedCards");
			TrainingsView = this.FindByName<global::Xamarin.Forms.Grid>("TrainingsView");
			FromPlaceholder = this.FindByName<global::Xamarin.Forms.Label>("FromPlaceholder");
			// Both period pickers use the app's CustomDatePicker renderer type, so the requested
			// type must match what the markup declares.
			DatePickerFrom = this.FindByName<global::DalnoLia.Renderers.CustomDatePicker>("DatePickerFrom");
			ToPlaceholder = this.FindByName<global::Xamarin.Forms.Label>("ToPlaceholder");
			DatePickerTo = this.FindByName<global::DalnoLia.Renderers.CustomDatePicker>("DatePickerTo");
			FullSeasonPeriod = this.FindByName<global::Xamarin.Forms.Button>("FullSeasonPeriod");
			ChoosenPeriodButton = this.FindByName<global::Xamarin.Forms.Button>("ChoosenPeriodButton");
			NumberOfTrainings = this.FindByName<global::Xamarin.Forms.Label>("NumberOfTrainings");
			TrainingsStats = this.FindByName<global::Xamarin.Forms.Grid>("TrainingsStats");
			PresentsNumber = this.FindByName<global::Xamarin.Forms.Label>("PresentsNumber");
			PresentsPercent = this.FindByName<global::Xamarin.Forms.Label>("PresentsPercent");
			PresentsProgressBar = this.FindByName<global::Xamarin.Forms.Controls.CircularProgressBar>("PresentsProgressBar");
			AbsentsNumber = this.FindByName<global::Xamarin.Forms.Label>("AbsentsNumber");
			AbsentsPercent = this.FindByName<global::Xamarin.Forms.Label>("AbsentsPercent");
			AbsentsProgressBar = this.FindByName<global::Xamarin.Forms.Controls.CircularProgressBar>("AbsentsProgressBar");
			UndefiniedsNumber = this.FindByName<global::Xamarin.Forms.Label>("UndefiniedsNumber");
			UndefiniedsPercent = this.FindByName<global::Xamarin.Forms.Label>("UndefiniedsPercent");
			UndefiniedsProgressBar = this.FindByName<global::Xamarin.Forms.Controls.CircularProgressBar>("UndefiniedsProgressBar");
			GraphView = this.FindByName<global::Xamarin.Forms.StackLayout>("GraphView");
			// Microcharts ChartView hosts the training chart; the colored Label and BoxView pairs
			// below sit next to it.
			ChartView = this.FindByName<global::Microcharts.Forms.ChartView>("ChartView");
			PresentLabel = this.FindByName<global::Xamarin.Forms.Label>("PresentLabel");
			PresentBoxView = this.FindByName<global::Xamarin.Forms.BoxView>("PresentBoxView");
			AbsentLabel = this.FindByName<global::Xamarin.Forms.Label>("AbsentLabel");
			AbsentBoxView = this.FindByName<global::Xamarin.Forms.BoxView>("AbsentBoxView");
			UndefiniedLabel = this.FindByName<global::Xamarin.Forms.Label>("UndefiniedLabel");
			UndefiniedBoxView = this.FindByName<global::Xamarin.Forms.BoxView>("UndefiniedBoxView");
			ListOfTrainings = this.FindByName<global::Xamarin.Forms.StackLayout>("ListOfTrainings");
			NoTraining = this.FindByName<global::Xamarin.Forms.Label>("NoTraining");
			MatchesView = this.FindByName<global::Xamarin.Forms.Grid>("MatchesView");
			ListOfMatches = this.FindByName<global::Xamarin.Forms.StackLayout>("ListOfMatches");
			NoMatchesPlayed = this.FindByName<global::Xamarin.Forms.StackLayout>("NoMatchesPlayed");
			// Lottie AnimationView shown with the NoMatchesPlayed layout.
			NoMatchesPlayedAnim = this.FindByName<global::Lottie.Forms.AnimationView>("NoMatchesPlayedAnim");
			ViewForThePlayers = this.FindByName<global::Xamarin.Forms.Grid>("ViewForThePlayers");
			StatisticsLabel = this.FindByName<global::Xamarin.Forms.Label>("StatisticsLabel");
			StatisticsBoxView = this.FindByName<global::Xamarin.Forms.BoxView>("StatisticsBoxView");
			TrainingsLabel = this.FindByName<global::Xamarin.Forms.Label>("TrainingsLabel");
			TrainingsBoxView = this.FindByName<global::Xamarin.Forms.BoxView>("TrainingsBoxView");
			MatchesLabel = this.FindByName<global::Xamarin.Forms.Label>("MatchesLabel");
			MatchesBoxView = this.FindByName<global::Xamarin.Forms.BoxView>("MatchesBoxView");
			ViewForTheFans = this.FindByName<global::Xamarin.Forms.Grid>("ViewForTheFans");
			StatisticsLabel2 = this.FindByName<global::Xamarin.Forms.Label>("StatisticsLabel2");
			StatisticsBoxView2 = this.FindByName<global::Xamarin.Forms.BoxView>("StatisticsBoxView2");
			MatchesLabel2 = this.FindByName<global::Xamarin.Forms.Label>("MatchesLabel2");
			MatchesBoxView2 = this.FindByName<global::Xamarin.Forms.BoxView>("MatchesBoxView2");
		}

		/// <summary>
		/// Expression-bodied, so every read builds a new DataTemplate; the lambda runs once per
		/// list item, and each item gets its own layout, gesture and card.
		/// </summary>
		private DataTemplate TrainingItemTemplate => new DataTemplate(() =>
		{
			// Zero spacing keeps the card flush with the edges of the tappable layout.
			var trainingLayout = new StackLayout
			{
				Spacing = 0
			};

			// The tap gesture goes on the outer layout, not the card, so a tap anywhere in the row
			// raises the command.
			var tapGesture = new TapGestureRecognizer();
			// The "." path binds the parameter to the row's own BindingContext, so the tapped
			// training object is what the command receives.
			tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
			// The row's BindingContext is the training, not the page view model, so the command is
			// resolved from PlayerPage's BindingContext instead. If PlayerPage were still unset
			// when rows are built, the binding would have no page to read from.
			tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OpenTrainingsDetails", source: PlayerPage));
			trainingLayout.GestureRecognizers.Add(tapGesture);

			var trainingCard = new TrainingCard();
			// Passes the whole training item to the card through its bindable Training property.
			trainingCard.SetBinding(TrainingCard.TrainingProperty, new Binding("."));
			// Set once as a fixed local value, not bound, so every card built by this template
			// shows Presence as false whatever the training item holds.
			trainingCard.SetValue(TrainingCard.PresenceProperty, false);
			trainingLayout.Children.Add(trainingCard);

			// The layout is the template's root, so it is the element that receives each training
			// as its BindingContext, and both bindings above resolve from there.
			return trainingLayout;
		});
    }
}

using DalnoLia.ExtentionMethods;
using DalnoLia.Models;
using DalnoLia.Services;
using DalnoLia.ViewModels.ViewModels.SideMenuViewModels.TrainingsViewModels;
using Xamarin.Forms;

namespace DalnoLia.Views
{
    public partial class TrainingPage : ContentPage
    {
        TrainingsCalendarViewModel trainingsCalendarViewModel;

        public TrainingPage()
        {
            InitializeComponent();

            var trainingsCalendarvm = new TrainingsCalendarViewModel();
            // The XAML list binds trainingsList and reaches OpenTrainingsDetails through this
            // context, so it must be set for taps to work.
            this.BindingContext = trainingsCalendarvm;
            trainingsCalendarViewModel = trainingsCalendarvm;
        }
    }
}

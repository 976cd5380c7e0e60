// temporary: removed when AppShell comes into the build
namespace DalnoLia.Views { public partial class AppShell : Xamarin.Forms.Shell { } }
// temporary: removed when LoginPage comes into the build (MatchPage names it for the route)
namespace DalnoLia.Views { public partial class LoginPage : Xamarin.Forms.ContentPage { } }

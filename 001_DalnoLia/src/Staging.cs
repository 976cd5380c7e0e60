// temporary: removed when AppShell comes into the build
namespace DalnoLia.Views { public partial class AppShell : Xamarin.Forms.Shell { } }

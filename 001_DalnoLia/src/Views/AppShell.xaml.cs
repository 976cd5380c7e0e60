/*
 * Recolors the side-navigation images whenever one of the shell's pages appears. Each Appearing
 * handler calls the app-wide flyoutMenuViewModel with five colors: the selected color in one
 * position and "#111111" in the other four. Each handler uses a different position, so exactly one
 * image carries the highlight at a time.
 */
using DalnoLia.Views;
using System;
using Xamarin.Forms;

namespace DalnoLia.Views
{
    public partial class AppShell : Shell
    {
        /// <summary>
        /// This value is passed by every handler, so changing it changes the highlight color for
        /// all five pages.
        /// </summary>
        string selectedColor = "#FF0000";

        public AppShell()
        {
            InitializeComponent();
        }

        private void MainPage_Appearing(object sender, EventArgs e)
        {
            // The selected color goes in the first position, and the other four positions get
            // "#111111".
            App.flyoutMenuViewModel.ChangeImageInSideNavigationColor(this.selectedColor, "#111111", "#111111", "#111111", "#111111");
        }

        private void League_Appearing(object sender, EventArgs e)
        {
            App.flyoutMenuViewModel.ChangeImageInSideNavigationColor("#111111", this.selectedColor, "#111111", "#111111", "#111111");
        }

        private void Matches_Appearing(object sender, EventArgs e)
        {
            App.flyoutMenuViewModel.ChangeImageInSideNavigationColor("#111111", "#111111", this.selectedColor, "#111111", "#111111");
        }

        private void Team_Appearing(object sender, EventArgs e)
        {
            App.flyoutMenuViewModel.ChangeImageInSideNavigationColor("#111111", "#111111", "#111111", this.selectedColor, "#111111");
        }

        private void News_Appearing(object sender, EventArgs e)
        {
            App.flyoutMenuViewModel.ChangeImageInSideNavigationColor("#111111", "#111111", "#111111", "#111111", this.selectedColor);
        }
    }
}

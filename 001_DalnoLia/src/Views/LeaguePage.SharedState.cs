/*
 * Static fields of the league page, shared by every page instance and kept for the life of the
 * process: a string-keyed match table, a set of team strings, a matchday string and an opened
 * flag.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Microcharts;
using DalnoLia.Models;
using SkiaSharp;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Plugin.FacebookClient;
using Plugin.GoogleClient;
using Xamarin.Essentials;
using DalnoLia.Views;
using FFImageLoading.Forms;
using Xamarin.Forms.Internals;
using Firebase.Database;
using FFImageLoading;
using Firebase.Storage;
using Plugin.Media;
using Plugin.ImageResizer;
using DalnoLia.Renderers;
using Lottie.Forms;
using System.Reactive.Linq;
using HtmlAgilityPack;

namespace DalnoLia.Views
{
    public partial class LeaguePage : ContentPage
    {
        /// <summary>
        /// Starts empty, but the public setter can replace it, even with null.
        /// </summary>
        public static Dictionary<string, List<MatchFirebase>> Matches { get; set; } = new Dictionary<string, List<MatchFirebase>>();
        /// <summary>
        /// Adding a string already in the set has no effect, so each team appears once.
        /// </summary>
        public static HashSet<string> teamsWhichPlayed = new HashSet<string>();
        public static string TheLatestMatchday = "";
        /// <summary>
        /// Starts false; being static, any value set here carries over to later page instances.
        /// </summary>
        public static bool pageWasOpened = false;
    }
}

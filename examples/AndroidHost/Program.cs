// The start: does the Android system's part for the app (league website up, Firestore seeded, launcher icon tapped).
using System;
using System.IO;
using System.Net;
using System.Threading;
using Android.App;
using DalnoLia.Droid;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    /// <summary>
    /// Runs the app on the host. It serves the league pages locally and points Firestore at a seed
    /// file through an environment variable. It then creates the main activity and runs the
    /// platform loop until Enter is pressed.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Static, so that ServeLeague starts at most one listener and Main can stop it after the
        /// loop.
        /// </summary>
        static HttpListener league;

        public static string RepoFolder
        {
            get
            {
                var folder = AppContext.BaseDirectory;
                // Walks up from the build output to the first folder holding DalnoLia.sln. Above
                // the root, GetDirectoryName gives null and Path.Combine throws.
                while (!File.Exists(Path.Combine(folder, "DalnoLia.sln")))
                {
                    folder = Path.GetDirectoryName(folder);
                }
                return folder;
            }
        }

        public static void Main()
        {
            Start(Path.Combine(RepoFolder, "stubs", "Android", "firestore-seed.json"), new MainActivity());
            // Enter on the console ends the loop. The thread is a background thread, so it does
            // not hold the process open.
            new Thread(() =>
            {
                Console.ReadLine();
                Platform.Quit();
            }) { IsBackground = true }.Start();
            Platform.Loop();
            league.Stop();
        }

        // On the main thread: what a device does when the launcher icon is tapped.
        public static void Start(string seed, Activity activity)
        {
            ServeLeague(Path.Combine(RepoFolder, "stubs", "league"));
            // The seed path must be in the environment before the activity is created.
            Environment.SetEnvironmentVariable("DALNOLIA_FIRESTORE", seed);
            activity.PerformCreate(null);
        }

        // The league website: stubs/league on the address the seed names.
        static void ServeLeague(string root)
        {
            // A second Start keeps the first listener. After a failed Start, league stays
            // assigned, so the site is not retried.
            if (league != null)
            {
                return;
            }
            league = new HttpListener();
            league.Prefixes.Add("http://127.0.0.1:5180/");
            try
            {
                league.Start();
            }
            catch (HttpListenerException ex)
            {
                Console.WriteLine("league: " + ex.Message);
                return;
            }
            new Thread(() =>
            {
                while (league.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = league.GetContext();
                    }
                    catch (HttpListenerException)
                    {
                        return;
                    }
                    // If the path names no file, ".html" is added, so "/table" serves table.html.
                    var file = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
                    if (!File.Exists(file))
                    {
                        file += ".html";
                    }
                    // A path resolving outside root, or still missing, gets 404.
                    if (file.StartsWith(root) && File.Exists(file))
                    {
                        var page = File.ReadAllBytes(file);
                        context.Response.ContentType = "text/html; charset=utf-8";
                        context.Response.OutputStream.Write(page, 0, page.Length);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }
    }
}

// Stands in for Microsoft.AppCenter (with Analytics and Crashes): a plain analytics and crash service kept in memory.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static bool Configured { get; private set; }

        public static List<Type> Services { get; } = new List<Type>();

        public static void Start(string appSecret, params Type[] services)
        {
            Configured = true;
            foreach (var service in services)
            {
                if (!Services.Contains(service))
                {
                    Services.Add(service);
                }
            }
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static List<Exception> Errors { get; } = new List<Exception>();

        public static void TrackError(Exception exception)
        {
            if (AppCenter.Services.Contains(typeof(Crashes)))
            {
                lock (Errors)
                {
                    Errors.Add(exception);
                }
            }
        }
    }
}

// Stands in for Microsoft.AppCenter (with Analytics and Crashes): plain analytics and crash services; the services started are kept in memory.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static List<Type> Services { get; } = new List<Type>();

        public static void Start(string appSecret, params Type[] services)
        {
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
    }
}

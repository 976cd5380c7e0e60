// Stands in for Xamarin.GooglePlayServices: Android.Gms.Tasks (a finished call whose listeners are called back later, on another thread), Common, Extensions.
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Android.Gms.Tasks
{
    public interface IOnCompleteListener
    {
        void OnComplete(Task task);
    }

    public interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }

    public class Task : Java.Lang.Object
    {
        // The time the SDK's answer takes to come back.
        const int Latency = 5;

        internal Task(Java.Lang.Object result, Java.Lang.Exception exception = null)
        {
            Result = result;
            Exception = exception;
        }

        public bool IsSuccessful => Exception == null;
        public Java.Lang.Object Result { get; }
        public Java.Lang.Exception Exception { get; }

        public Task AddOnCompleteListener(IOnCompleteListener listener)
        {
            Post(() => listener.OnComplete(this));
            return this;
        }

        // A listener runs after the call that added it has returned, on a thread of its own, as the SDK's callbacks arrive;
        // what it throws is reported and does not stop the process.
        static void Post(Action callback)
        {
            System.Threading.Tasks.Task.Delay(Latency).ContinueWith(_ =>
            {
                try
                {
                    callback();
                }
                catch (System.Exception e)
                {
                    Console.Error.WriteLine("Listener threw: " + e);
                }
            });
        }
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Android.Content.Context context) => ConnectionResult.Success;
    }
}

namespace Android.Gms.Extensions
{
    public static class TasksExtensions
    {
        // await on a Play services Task: its result, or its exception thrown.
        public static TaskAwaiter<Java.Lang.Object> GetAwaiter(this Android.Gms.Tasks.Task task)
        {
            var source = new TaskCompletionSource<Java.Lang.Object>();
            task.AddOnCompleteListener(new Completion(source));
            return source.Task.GetAwaiter();
        }

        class Completion : Java.Lang.Object, Android.Gms.Tasks.IOnCompleteListener
        {
            readonly TaskCompletionSource<Java.Lang.Object> source;

            public Completion(TaskCompletionSource<Java.Lang.Object> source)
            {
                this.source = source;
            }

            public void OnComplete(Android.Gms.Tasks.Task task)
            {
                if (task.IsSuccessful)
                    source.SetResult(task.Result);
                else
                    source.SetException(task.Exception);
            }
        }
    }
}

// Stand-in for the parts of Xamarin.Android (Mono.Android) that the Android head calls or
// overrides. There is no device: an activity is launched by the host program as Android would
// launch it, on the app's main thread, and the app's manifest is read from AndroidManifest.xml
// beside the program.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace Android.App
{
    public class Activity : Context
    {
        /// <summary>
        /// Launches an activity as Android does: the app's personal folder exists, then the
        /// activity is created and given OnCreate.
        /// </summary>
        public static T Launch<T>() where T : Activity, new()
        {
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
            T activity = null;
            Looper.MainLooper.Send(_ =>
            {
                activity = new T();
                activity.OnCreate(null);
            }, null);
            return activity;
        }

        /// <summary>
        /// What Android calls when the activity comes back to the foreground.
        /// </summary>
        public void PerformResume()
        {
            Looper.MainLooper.Send(_ => OnResume(), null);
        }

        /// <summary>
        /// What Android calls when the activity goes to the background.
        /// </summary>
        public void PerformPause()
        {
            Looper.MainLooper.Send(_ => OnPause(), null);
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
    }
}

namespace Android.Content
{
    public class Context
    {
        private static readonly XElement Manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")).Root;

        public string PackageName => (string)Manifest.Attribute("package");

        public PackageManager PackageManager { get; } = new PackageManager(Manifest);
    }
}

namespace Android.Content.PM
{
    public enum LaunchMode
    {
        Multiple = 0,
        SingleTop = 1,
        SingleTask = 2,
        SingleInstance = 3
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }

    public class PackageManager
    {
        private static readonly XNamespace AndroidNamespace = "http://schemas.android.com/apk/res/android";
        private readonly XElement _manifest;

        internal PackageManager(XElement manifest)
        {
            _manifest = manifest;
        }

        /// <summary>
        /// Only this app's own package is installed on the stand-in device.
        /// </summary>
        public PackageInfo GetPackageInfo(string packageName, int flags)
        {
            if (packageName != (string)_manifest.Attribute("package"))
            {
                throw new ArgumentException("Package not found: " + packageName);
            }

            return new PackageInfo
            {
                VersionName = (string)_manifest.Attribute(AndroidNamespace + "versionName"),
                VersionCode = (int)_manifest.Attribute(AndroidNamespace + "versionCode")
            };
        }
    }

    public class PackageInfo
    {
        public string VersionName { get; set; }
        public int VersionCode { get; set; }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }

    /// <summary>
    /// The app's main thread, which runs what is posted to it one at a time, and is the
    /// synchronization context that the app's awaits come back to.
    /// </summary>
    public sealed class Looper : SynchronizationContext
    {
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _thread;

        public static Looper MainLooper { get; } = new Looper();

        private Looper()
        {
            _thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var action in _queue.GetConsumingEnumerable())
                {
                    // An exception escaping here ends the process, as it ends an Android app.
                    action();
                }
            }) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool IsCurrentThread => Thread.CurrentThread == _thread;

        public override void Post(SendOrPostCallback callback, object state)
        {
            _queue.Add(() => callback(state));
        }

        public override void Send(SendOrPostCallback callback, object state)
        {
            if (IsCurrentThread)
            {
                callback(state);
                return;
            }

            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try
                    {
                        callback(state);
                    }
                    catch (Exception exception)
                    {
                        error = ExceptionDispatchInfo.Capture(exception);
                    }
                    done.Set();
                }, null);
                done.Wait();
            }
            error?.Throw();
        }
    }

    public static class Build
    {
        public static string Serial => Environment.MachineName;
    }
}

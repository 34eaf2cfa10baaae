// Stand-in for Xamarin.Forms.Platform.Android. Forms.Init gives Xamarin.Forms core what the
// platform gives it; FormsApplicationActivity starts the App and plays the renderer's part for the
// page lifecycle. Nothing is drawn: pages are driven through their elements and view models.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static global::Android.Content.Context Context { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
        }

        private class AndroidPlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !global::Android.OS.Looper.MainLooper.IsCurrentThread;

            public string RuntimePlatform => Device.Android;

            /// <summary>
            /// Always Light in this stub, whereas Xamarin.Forms on Android follows the device's
            /// dark mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            // Runs at once on the main thread, and is posted to it from any other.
            public void BeginInvokeOnMainThread(Action action)
            {
                if (IsInvokeRequired)
                {
                    global::Android.OS.Looper.MainLooper.Post(_ => action(), null);
                }
                else
                {
                    action();
                }
            }

            public Assembly[] GetAssemblies()
            {
                return AppDomain.CurrentDomain.GetAssemblies();
            }

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name)
            {
                return Color.Default;
            }

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                // Gives an empty size for every view, whereas Android measures the view's native
                // renderer.
                return new SizeRequest();
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => BeginInvokeOnMainThread(() =>
                {
                    if (!callback())
                    {
                        timer.Dispose();
                    }
                }), null, interval, interval);
            }

            public Ticker CreateTicker() => throw new NotSupportedException("No renderer: nothing animates.");

            /// <summary>
            /// These throw, whereas Xamarin.Forms on Android computes hashes, downloads streams,
            /// gives isolated storage, opens URIs and quits the app.
            /// </summary>
            public string GetHash(string input) => throw new NotSupportedException();

            public string GetMD5Hash(string input) => throw new NotSupportedException();

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            public void OpenUriAction(Uri uri) => throw new NotSupportedException();

            public void QuitApplication() => throw new NotSupportedException();
        }

        private class AndroidDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// A fixed 1080 by 1920 pixel screen at factor 3, whereas Android reads the device's
            /// display.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        private class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                // Empty in this stub, unlike Android, whose provider fills in the device styles
                // such as BodyStyle.
                return new ResourceDictionary();
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : global::Android.App.Activity
    {
        private Application _application;

        /// <summary>
        /// Starts the App and sends Appearing to the page it shows, the home page and its detail
        /// page, as the renderer would.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            _application = application;
            application.SendStart();
            application.MainPage.SendAppearing();
            (application.MainPage as MasterDetailPage)?.Detail.SendAppearing();
        }

        protected override void OnResume()
        {
            base.OnResume();
            _application?.SendResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
            _application?.SendSleep();
        }
    }
}

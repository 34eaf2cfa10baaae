/*
 * Registered with Xamarin.Forms' DependencyService by the assembly attribute, so shared code can
 * resolve IInfoService on Android; Version simply repeats AppVersionName.
 */
using Android.OS;
using TelneRix.Droid;
using TelneRix.Helpers;
using Xamarin.Forms;

[assembly: Dependency(typeof(InfoService))]
namespace TelneRix.Droid
{
    /// <summary>
    /// Device and app details, the app's read from its manifest through the package manager.
    /// </summary>
    public class InfoService : IInfoService
    {
        public string DeviceId => Build.Serial;

        public string PackageName => Forms.Context.PackageName;

        /// <summary>
        /// Each read asks the package manager again for the app's own package, so nothing is
        /// cached; flags 0 requests no extra details.
        /// </summary>
        public string AppVersionName => Forms.Context.PackageManager.GetPackageInfo(PackageName, 0).VersionName;

        public int AppVersionCode => Forms.Context.PackageManager.GetPackageInfo(PackageName, 0).VersionCode;

        public double DeviceScreenWidth => Device.Info.PixelScreenSize.Width;

        public double DeviceScreenHeight => Device.Info.PixelScreenSize.Height;

        public string Version => AppVersionName;
    }
}

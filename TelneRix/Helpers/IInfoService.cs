/*
 * A read-only contract for device identity, app package and version details, and screen
 * dimensions.
 */
namespace TelneRix.Helpers
{
    public interface IInfoService
    {
        string DeviceId { get; }
        string PackageName { get; }
        string AppVersionName { get; }
        int AppVersionCode { get; }

        double DeviceScreenWidth { get; }
        double DeviceScreenHeight { get; }

        string Version { get; }
    }
}

/*
 * Starts the Android app as its launcher activity: it sets up Xamarin.Forms, crash reporting and
 * dialogs, loads the shared App, then checks the device and manifest before registering for push
 * messages.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Xamarin;
using Acr.UserDialogs;
using System.IO.IsolatedStorage;

namespace TelneRix.Droid
{
	/// <summary>
	/// Declaring orientation and screen-size changes here keeps rotation from recreating the
	/// activity and rerunning OnCreate.
	/// </summary>
	[Activity(Label = "CALSAREX",
        LaunchMode = LaunchMode.SingleInstance,
        Theme = "@style/CustomActionBarTheme", MainLauncher = true,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class MainActivity : FormsApplicationActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Forms must be initialized before LoadApplication builds the shared App.
            Forms.Init(this, bundle);

            Insights.Initialize("YOUR_INSIGHTS_API_KEY", Forms.Context, false);
            UserDialogs.Init(this);

            LoadApplication(new App());

            // Check to ensure everything's set up right
            PushSharp.Client.PushClient.CheckDevice(this);
            PushSharp.Client.PushClient.CheckManifest(this);

            // Registration runs only after both checks and uses the broadcast receiver's sender
            // IDs.
            PushSharp.Client.PushClient.Register(this, PushSharp.Client.PushHandlerBroadcastReceiver.SENDER_IDS);
        }
    }
}

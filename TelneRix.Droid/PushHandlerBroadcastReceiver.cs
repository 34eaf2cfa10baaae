using Android.Content;

namespace PushSharp.Client
{
    /// <summary>
    /// Receives the push broadcasts for the app and hands them to PushHandlerService.
    /// </summary>
    public class PushHandlerBroadcastReceiver : PushHandlerBroadcastReceiverBase<PushHandlerService>
    {
        // The sender id (project number) of the app's push account
        public static string[] SENDER_IDS = new string[] { "YOUR_GCM_SENDER_ID" };
    }

    public class PushHandlerService : PushHandlerServiceBase
    {
        public PushHandlerService() : base(PushHandlerBroadcastReceiver.SENDER_IDS)
        {
        }

        /// <summary>
        /// Keeps the registration id; it reaches the server with the user at login.
        /// </summary>
        protected override void OnRegistered(Context context, string registrationId)
        {
            TelneRix.Helpers.Android.PushId = registrationId;
        }
    }
}

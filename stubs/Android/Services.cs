// Stand-ins for Xamarin.Insights and PushSharp's Android client, neither served here. Insights
// reaches no service; PushClient plays the device and the push service: Register hands a new
// registration id to the app's push service, found through the app's broadcast receiver.
using System;
using System.Linq;
using Android.Content;

namespace Xamarin
{
    public static class Insights
    {
        public static void Initialize(string apiKey, Context appContext, bool blockOnStartup)
        {
        }
    }
}

namespace PushSharp.Client
{
    public static class PushClient
    {
        /// <summary>
        /// The stand-in device always supports push.
        /// </summary>
        public static void CheckDevice(Context context)
        {
        }

        /// <summary>
        /// The stand-in has no manifest entries to check; Register finds the receiver itself.
        /// </summary>
        public static void CheckManifest(Context context)
        {
        }

        public static void Register(Context context, params string[] senderIds)
        {
            var receiverType = context.GetType().Assembly.GetTypes().First(t => t.BaseType != null && t.BaseType.IsGenericType
                && t.BaseType.GetGenericTypeDefinition() == typeof(PushHandlerBroadcastReceiverBase<>));
            var service = (PushHandlerServiceBase)Activator.CreateInstance(receiverType.BaseType.GetGenericArguments()[0]);
            service.OnRegistered(context, "APA91" + Guid.NewGuid().ToString("N"));
        }
    }

    public abstract class PushHandlerBroadcastReceiverBase<TService> where TService : PushHandlerServiceBase
    {
    }

    public abstract class PushHandlerServiceBase
    {
        protected PushHandlerServiceBase(params string[] senderIds)
        {
            SenderIds = senderIds;
        }

        public string[] SenderIds { get; }

        protected internal abstract void OnRegistered(Context context, string registrationId);
    }
}

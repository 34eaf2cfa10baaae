namespace TelneRix.Helpers
{
    /// <summary>
    /// Set by the Android head's push service when the device is registered for push.
    /// </summary>
    public static class Android
    {
        public static string PushId { get; set; }
    }
}

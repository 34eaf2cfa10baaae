namespace TelneRix.Helpers
{
    /// <summary>
    /// Supplied by an iOS head: its push id and the context that clears the app's badges.
    /// </summary>
    public static class iOS
    {
        public static string iOSPushId { get; set; }

        public static IContext Context { get; set; }

        public interface IContext
        {
            void RemoveBadges();
        }
    }
}

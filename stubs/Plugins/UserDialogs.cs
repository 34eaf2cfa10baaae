// Stand-in for the Acr.UserDialogs package, which is not served here. There is no screen to draw
// a dialog on, so an alert is written to standard output as "[title] message".
using System;

namespace Acr.UserDialogs
{
    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        /// <summary>
        /// The real package keeps the activity to show dialogs on; here nothing needs it.
        /// </summary>
        public static void Init(object activity)
        {
        }

        public void Alert(string message, string title = null)
        {
            Console.WriteLine("[{0}] {1}", title, message);
        }
    }
}

/*
 * Event data that pairs a Xamarin.Forms View with a model object; both stay settable after
 * construction.
 */
using Xamarin.Forms;

namespace TelneRix.Helpers
{
    public class RepeaterViewItemAddedEventArgs : System.EventArgs
    {
        public RepeaterViewItemAddedEventArgs(View view, object model)
        {
            View = view;
            Model = model;
        }

        public View View { get; set; }
        public object Model { get; set; }
    }
}

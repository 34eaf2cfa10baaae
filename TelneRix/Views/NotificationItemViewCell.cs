/*
 * List cell whose whole content is a new NotificationItemView.
 */
using Xamarin.Forms;

namespace TelneRix.Views
{
    public class NotificationItemViewCell : ViewCell
    {
        public NotificationItemViewCell()
        {
            View = new NotificationItemView();
        }
    }
}

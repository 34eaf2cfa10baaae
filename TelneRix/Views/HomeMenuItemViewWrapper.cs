/*
 * List cell whose whole content is a new HomeMenuItemView.
 */
using Xamarin.Forms;

namespace TelneRix.Views
{
    public class HomeMenuItemViewWrapper : ViewCell
    {
        public HomeMenuItemViewWrapper()
        {
            View = new HomeMenuItemView();
        }
    }
}

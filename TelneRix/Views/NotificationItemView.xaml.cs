using Xamarin.Forms;

namespace TelneRix.Views
{
    public partial class NotificationItemView : ContentView
    {
        public NotificationItemView()
        {
            InitializeComponent();
        }
    }
}

using Xamarin.Forms;

namespace TelneRix.Views
{
    public partial class NotificationView : ContentPage
    {
        public NotificationView()
        {
            InitializeComponent();
            BindingContext = App.Locator.Notification;
        }
    }
}

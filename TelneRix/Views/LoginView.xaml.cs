using Xamarin.Forms;

namespace TelneRix.Views
{
    public partial class LoginView : ContentPage
    {
        public LoginView()
        {
            InitializeComponent();
            BindingContext = App.Locator.Login;
        }
    }
}

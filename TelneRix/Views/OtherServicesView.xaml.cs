using Xamarin.Forms;

namespace TelneRix.Views
{
    public partial class OtherServicesView : ContentPage
    {
        public OtherServicesView()
        {
            InitializeComponent();
            BindingContext = App.Locator.OtherServices;
        }
    }
}

using Xamarin.Forms;

namespace TelneRix.Views
{
    public partial class CleaningInformationView : ContentPage
    {
        public CleaningInformationView()
        {
            InitializeComponent();
            BindingContext = App.Locator.CleaningInformation;
        }
    }
}

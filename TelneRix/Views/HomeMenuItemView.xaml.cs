using Xamarin.Forms;

namespace TelneRix.Views
{
    public partial class HomeMenuItemView : ContentView
    {
        public HomeMenuItemView()
        {
            InitializeComponent();
        }
    }
}

using Xamarin.Forms;

namespace TelneRix.Views
{
    public partial class EquipmentItemView : ContentView
    {
        public EquipmentItemView()
        {
            InitializeComponent();
        }
    }
}

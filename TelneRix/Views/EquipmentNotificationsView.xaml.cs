using TelneRix.ViewModels;
using Xamarin.Forms;

namespace TelneRix.Views
{
    public partial class EquipmentNotificationsView : ContentPage
    {
        private readonly EquipmentNotificationsViewModel _viewModel;

        public EquipmentNotificationsView()
        {
            InitializeComponent();
            BindingContext = _viewModel = App.Locator.EquipmentNotifications;
        }

        private void OnNotificationSelected(object sender, SelectedItemChangedEventArgs e)
        {
            _viewModel.OpenNotificationCommand.Execute(e.SelectedItem);
        }
    }
}

using TelneRix.ViewModels;
using Xamarin.Forms;

namespace TelneRix.Views
{
    public partial class WorksheetView : ContentPage
    {
        private readonly WorksheetViewModel _viewModel;

        public WorksheetView()
        {
            InitializeComponent();
            BindingContext = _viewModel = App.Locator.Worksheet;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            await _viewModel.Appearing();
        }

        private void OnEquipmentSelected(object sender, SelectedItemChangedEventArgs e)
        {
            _viewModel.EquipmentItemSelectedCommand.Execute(e.SelectedItem);
        }

        private void OnNotificationSelected(object sender, SelectedItemChangedEventArgs e)
        {
            _viewModel.OpenNotificationCommand.Execute(e.SelectedItem);
        }
    }
}

/*
 * Exposes a command that pops the current modal page off the app's navigation stack.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace TelneRix.ViewModels
{
    public class OtherServicesViewModel : BaseViewModel
    {
        /// <summary>
        /// Each read builds a new Command.
        /// </summary>
        public ICommand CloseCommand => new Command(async () => { await Close(); });

        private async System.Threading.Tasks.Task Close()
        {
            await App.Navigation.PopModalAsync();
        }
    }
}

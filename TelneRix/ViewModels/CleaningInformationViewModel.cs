/*
 * Supplies five fixed text blocks about appliance cleaning for binding, plus a command that
 * dismisses the page modally. The constructor starts population, which assigns each CleaningInfo
 * property once and raises its change notification. Closing pops the top modal page from the
 * navigation held by App, so the page is expected to be shown with a modal push.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace TelneRix.ViewModels
{
    public class CleaningInformationViewModel : BaseViewModel
    {
        private string _cleaningInfo1;
        private string _cleaningInfo2;
        private string _cleaningInfo3;
        private string _cleaningInfo4;
        private string _cleaningInfo5;
        private Task _initialisation;

        public string CleaningInfo1
        {
            get { return _cleaningInfo1; }
            set
            {
                // The comparison ignores case, so a new value that differs only in letter case is
                // dropped and no change is raised; the other four setters work the same way.
                if (string.Equals(_cleaningInfo1, value, StringComparison.CurrentCultureIgnoreCase)) return;
                _cleaningInfo1 = value;
                OnPropertyChanged(nameof(CleaningInfo1));
            }
        }

        public string CleaningInfo2
        {
            get { return _cleaningInfo2; }
            set
            {
                if (string.Equals(_cleaningInfo2, value, StringComparison.CurrentCultureIgnoreCase)) return;
                _cleaningInfo2 = value;
                OnPropertyChanged(nameof(CleaningInfo2));
            }
        }

        public string CleaningInfo3
        {
            get { return _cleaningInfo3; }
            set
            {
                if (string.Equals(_cleaningInfo3, value, StringComparison.CurrentCultureIgnoreCase)) return;
                _cleaningInfo3 = value;
                OnPropertyChanged(nameof(CleaningInfo3));
            }
        }

        public string CleaningInfo4
        {
            get { return _cleaningInfo4; }
            set
            {
                if (string.Equals(_cleaningInfo4, value, StringComparison.CurrentCultureIgnoreCase)) return;
                _cleaningInfo4 = value;
                OnPropertyChanged(nameof(CleaningInfo4));
            }
        }

        public string CleaningInfo5
        {
            get { return _cleaningInfo5; }
            set
            {
                if (string.Equals(_cleaningInfo5, value, StringComparison.CurrentCultureIgnoreCase)) return;
                _cleaningInfo5 = value;
                OnPropertyChanged(nameof(CleaningInfo5));
            }
        }

        #region Binding

        /// <summary>
        /// Each read of this property builds a new Command, so bindings get a fresh instance rather
        /// than a shared one.
        /// </summary>
        public ICommand CloseCommand => new Command(async () => await Close());

        #endregion

        #region Async tasks

        /// <summary>
        /// Holds the task started in the constructor so the instance keeps a reference to the
        /// running population.
        /// </summary>
        private Task Initialisation
        {
            get { return _initialisation; }
            set
            {
                // Tasks are compared by reference, so only a different Task object changes the
                // value.
                if (_initialisation == value) return;
                _initialisation = value;
                OnPropertyChanged(nameof(Initialisation));
            }
        }

        #endregion

        public CleaningInformationViewModel()
        {
            // The task is started without being awaited. PopulateCleaningInformation contains no
            // await, so it runs to completion synchronously and all five texts are set before the
            // constructor returns.
            Initialisation = Initialise();
        }

        #region Async tasks

        private async Task Initialise()
        {
            await PopulateCleaningInformation();
        }

        private async Task PopulateCleaningInformation()
        {
            var cleaningInfo1 = new StringBuilder();
            // Append with a leading space in each later sentence joins these into one paragraph
            // with no trailing newline.
            cleaningInfo1.Append("Our experienced cleaning operatives only use safe, non-caustic materials.");
            cleaningInfo1.Append(" Gas AGA turn to pilot light 12 hours in advance.");
            cleaningInfo1.Append(" Oil & 13 amp Electric AGA cookers turn off night before.");
            cleaningInfo1.Append(" 30 amp Electric AGA cookers turn off 2 days in advance.");
            cleaningInfo1.Append(" Dual & Total Control AGA cookers must be turned off and cold.");
            CleaningInfo1 = cleaningInfo1.ToString();

            var cleaningInfo2 = new StringBuilder();
            // AppendLine puts every item on its own line, so the resulting text ends with a
            // trailing newline.
            cleaningInfo2.AppendLine("Parts included in clean:");
            cleaningInfo2.AppendLine("AGA top plate/hob");
            cleaningInfo2.AppendLine("Lids inside and externally");
            cleaningInfo2.AppendLine("Front plate and doors");
            cleaningInfo2.AppendLine("All door liners");
            cleaningInfo2.AppendLine("Oven tunnels");
            cleaningInfo2.AppendLine("Grid and plain shelves");
            CleaningInfo2 = cleaningInfo2.ToString();

            var cleaningInfo3 = new StringBuilder();
            // A single AppendLine still leaves a trailing newline at the end of the text, as in
            // the two blocks below.
            cleaningInfo3.AppendLine("Cleaning will not remove scratches, chips, scorch marks or defects in the enamel so please call us for information about our refurbishment service on 01632 960 000.");
            CleaningInfo3 = cleaningInfo3.ToString();

            var cleaningInfo4 = new StringBuilder();
            cleaningInfo4.AppendLine("Customers on our AGA ASSISTANCE SCHEME will receive £10 discount. To obtain this additional discount, call us for more details. If you have any conventional ovens, hobs or microwaves that you want us to clean, please advise in advance and we will provide a separate price.");
            CleaningInfo4 = cleaningInfo4.ToString();

            var cleaningInfo5 = new StringBuilder();
            cleaningInfo5.AppendLine("If you have a Gas or Oil AGA that is being cleaned but not serviced at the same time, the homeowner must undertake relighting of the appliance. Our engineers are equipped with replacement door and lid cords, which, if required, can be replaced once the cleaning process has been completed at an additional charge.");
            CleaningInfo5 = cleaningInfo5.ToString();
        }

        private async Task Close()
        {
            // Removes whatever page is currently topmost on the modal stack of App.Navigation.
            await App.Navigation.PopModalAsync();
        }

        #endregion
    }
}

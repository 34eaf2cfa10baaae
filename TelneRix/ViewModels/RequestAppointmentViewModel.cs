using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using GalaSoft.MvvmLight.Messaging;
using TelneRix.Models;
using TelneRix.Services;
using Xamarin.Forms;

namespace TelneRix.ViewModels
{
    /// <summary>
    /// The appointment request form: date, time slot, cleaning required and notes, sent with the
    /// stored user's id.
    /// </summary>
    public class RequestAppointmentViewModel : BaseViewModel
    {
        #region Fields

        private readonly IAppointmentRequestService _appointmentRequestService;
        private readonly IUserService _userService;
        private readonly IMessenger _messenger;
        private DateTime _requestedDate = DateTime.Today;
        private string _preferedTimeSlot;
        private bool _cleaningRequired;
        private string _notes;
        private bool _isBusy;

        #endregion

        #region Properties

        public DateTime RequestedDate
        {
            get { return _requestedDate; }
            set
            {
                if (_requestedDate == value) return;
                _requestedDate = value;
                OnPropertyChanged(nameof(RequestedDate));
            }
        }

        public string PreferedTimeSlot
        {
            get { return _preferedTimeSlot; }
            set
            {
                if (string.Equals(_preferedTimeSlot, value, StringComparison.Ordinal)) return;
                _preferedTimeSlot = value;
                OnPropertyChanged(nameof(PreferedTimeSlot));
            }
        }

        public bool CleaningRequired
        {
            get { return _cleaningRequired; }
            set
            {
                if (_cleaningRequired == value) return;
                _cleaningRequired = value;
                OnPropertyChanged(nameof(CleaningRequired));
            }
        }

        public string Notes
        {
            get { return _notes; }
            set
            {
                if (string.Equals(_notes, value, StringComparison.Ordinal)) return;
                _notes = value;
                OnPropertyChanged(nameof(Notes));
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value) return;
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        public ICommand SubmitCommand => new Command(async () => await Submit());

        public ICommand CloseCommand => new Command(async () => await Close());

        #endregion

        public RequestAppointmentViewModel(IAppointmentRequestService appointmentRequestService, IUserService userService, IMessenger messenger)
        {
            _appointmentRequestService = appointmentRequestService;
            _userService = userService;
            _messenger = messenger;
        }

        #region Async tasks

        private async Task Submit()
        {
            IsBusy = true;
            try
            {
                var user = await _userService.GetCurrentUserAsync();
                await _appointmentRequestService.AddAppointmentRequest(new AppointmentRequestModel()
                {
                    RequestedDate = RequestedDate,
                    PreferedTimeSlot = PreferedTimeSlot,
                    CleaningRequired = CleaningRequired,
                    Notes = Notes,
                    UserId = user.Id
                });
                await Close();
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.Alert(ex.Message, "Request Failed");
            }

            IsBusy = false;
        }

        private async Task Close()
        {
            await App.Navigation.PopModalAsync();
        }

        #endregion
    }
}

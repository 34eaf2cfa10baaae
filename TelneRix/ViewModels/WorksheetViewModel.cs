using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Messaging;
using TelneRix.Helpers;
using TelneRix.Models;
using TelneRix.Services;
using TelneRix.Views;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace TelneRix.ViewModels
{
    /// <summary>
    /// Lists the user's equipment and the five newest customer alerts, fetched from the server and
    /// read back from the local cache; refetches when connectivity returns or a reload message
    /// arrives.
    /// </summary>
    public class WorksheetViewModel : BaseViewModel
    {
        #region Fields

        private readonly IEquipmentService _equipmentService;
        private readonly INotificationService _notificationService;
        private readonly IUserService _userService;
        private readonly IMessenger _messenger;
        private bool _dataError;
        private ObservableCollection<EquipmentModel> _equipment;
        private ObservableCollection<NotificationModel> _notifications;
        private bool _isBusy;
        private bool _showNotificationBanner;
        private string _bannerText;
        private bool _loadingNewPage;

        #endregion

        #region Properties

        public ObservableCollection<EquipmentModel> Equipment
        {
            get { return _equipment; }
            set
            {
                if (_equipment == value) return;
                _equipment = value;
                OnPropertyChanged(nameof(Equipment));
            }
        }

        public ObservableCollection<NotificationModel> Notifications
        {
            get { return _notifications; }
            set
            {
                if (_notifications == value) return;
                _notifications = value;
                OnPropertyChanged(nameof(Notifications));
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

        public bool ShowNotificationBanner
        {
            get { return _showNotificationBanner; }
            set
            {
                if (_showNotificationBanner == value) return;
                _showNotificationBanner = value;
                OnPropertyChanged(nameof(ShowNotificationBanner));
            }
        }

        public string BannerText
        {
            get { return _bannerText; }
            set
            {
                if (string.Equals(_bannerText, value, StringComparison.Ordinal)) return;
                _bannerText = value;
                OnPropertyChanged(nameof(BannerText));
            }
        }

        /// <summary>
        /// Guards against a second tap pushing another page while one navigation is in flight.
        /// </summary>
        public bool LoadingPage
        {
            get { return _loadingNewPage; }
            set
            {
                if (_loadingNewPage == value) return;
                _loadingNewPage = value;
                OnPropertyChanged(nameof(LoadingPage));
            }
        }

        public ICommand EquipmentItemSelectedCommand { get; }

        public ICommand OpenNotificationCommand { get; }

        public ICommand RemoveNotificationCommand { get; }

        public ICommand RequestAppointmentCommand => new Command(async () => await App.Navigation.PushModalAsync(new RequestAppointmentView()));

        public ICommand CleaningInformationCommand => new Command(async () => await App.Navigation.PushModalAsync(new CleaningInformationView()));

        public ICommand OtherServicesCommand => new Command(async () => await App.Navigation.PushModalAsync(new OtherServicesView()));

        #endregion

        #region Constructors

        public WorksheetViewModel(IEquipmentService equipmentService, INotificationService notificationService, IUserService userService, IMessenger messenger)
        {
            _equipmentService = equipmentService;
            _notificationService = notificationService;
            _userService = userService;
            _messenger = messenger;
            Equipment = new ObservableCollection<EquipmentModel>();
            Notifications = new ObservableCollection<NotificationModel>();

            EquipmentItemSelectedCommand = new Command<EquipmentModel>(async equipment => await EquipmentSelected(equipment));
            OpenNotificationCommand = new Command<NotificationModel>(async notification => await NotificationSelected(notification));
            RemoveNotificationCommand = new Command<NotificationModel>(async notification => await RemoveNotification(notification));

            InitialiseMessenger();
            CrossConnectivity.Current.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        #endregion

        #region Commands / Event Handlers

        /// <summary>
        /// Called when the worksheet page appears: with no stored user the login page is asked
        /// for, otherwise the user is signed in again and the data reloaded.
        /// </summary>
        public async Task Appearing()
        {
            var user = await _userService.GetCurrentUserAsync();
            if (user == null)
            {
                _messenger.Send(new NotificationMessage("ShowLoginView"));
                return;
            }

            await ReloadData();
        }

        private async Task EquipmentSelected(EquipmentModel equipment)
        {
            if (equipment == null || LoadingPage)
            {
                return;
            }

            LoadingPage = true;
            // The equipment page loads on these messages, so they are sent before it is pushed.
            _messenger.Send(equipment, "SelectedEquipment");
            _messenger.Send(new NotificationMessage("LoadEquipmentNotificationsView"));
            await App.Navigation.PushAsync(new EquipmentNotificationsView());
            LoadingPage = false;
        }

        private async Task NotificationSelected(NotificationModel notification)
        {
            if (notification == null || LoadingPage)
            {
                return;
            }

            LoadingPage = true;
            if (!notification.Read)
            {
                notification.Read = true;
                await _notificationService.UpdateNotificationAsync(notification);
            }

            _messenger.Send(notification, "SelectedNotification");
            await App.Navigation.PushAsync(new NotificationView());
            LoadingPage = false;
        }

        private async Task RemoveNotification(NotificationModel notification)
        {
            if (notification == null)
            {
                return;
            }

            await _notificationService.DeleteDatabaseNotificationAsync(notification);
            await _notificationService.DeleteLocalNotificationAsync(notification);

            Notifications.Remove(notification);
        }

        private async void Connectivity_ConnectivityChanged(object sender, EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                await RemoveBannerNotification();
                await ReloadData();
            }
            else
            {
                DisplayBannerNotification("No Network.");
            }
        }

        #endregion

        #region Methods

        private void InitialiseMessenger()
        {
            _messenger.Register<NotificationMessage>(this, async (message) =>
            {
                if (message.Notification == "LoadWorkSheetView")
                {
                    await ReloadData();
                }
                else if (message.Notification == "Logout")
                {
                    await Logout();
                }
            });

            MessagingCenter.Subscribe<object>(this, "ReloadView", async (sender) =>
            {
                await ReloadData();
            });
        }

        private async Task Logout()
        {
            var user = await _userService.GetCurrentUserAsync();
            if (user != null)
            {
                await _userService.LogoutCurrentUserAsync(user);
            }

            await _equipmentService.DeleteLocalEquipment();
            await _notificationService.DeleteLocalNotifications();
            Equipment = new ObservableCollection<EquipmentModel>();
            Notifications = new ObservableCollection<NotificationModel>();
            _messenger.Send(new NotificationMessage("ShowLoginView"));
        }

        /// <summary>
        /// Local data is shown first, then the server fetch runs and local data is read again.
        /// </summary>
        private async Task ReloadData()
        {
            Notifications.Clear();
            await LoadLocalData();
            await AuthenticateUser();
            await LoadLocalData();
        }

        private void DisplayBannerNotification(string bannerText)
        {
            ShowNotificationBanner = true;
            BannerText = bannerText;
        }

        private async Task RemoveBannerNotification()
        {
            // A fetch-failure banner stays until the next fetch clears the flag.
            if (_dataError)
            {
                return;
            }

            ShowNotificationBanner = false;
            BannerText = string.Empty;
        }

        private async Task AuthenticateUser()
        {
            IsBusy = true;
            await RemoveBannerNotification();

            UserModel user;
            try
            {
                user = await _userService.GetCurrentUserAsync();
            }
            catch (Exception)
            {
                IsBusy = false;
                return;
            }

            if (user != null)
            {
                try
                {
                    await _userService.AuthenticateUserAsync(user.Username, user.Password);
                    await GetData();

                    user.IosNotificationId = iOS.iOSPushId;
                    await _userService.UpdateUserPushIds(user);
                    await _userService.CreateUserAsync(user);
                }
                catch (Exception)
                {
                    DisplayBannerNotification("Failed to connect.");
                }
            }

            IsBusy = false;
        }

        private async Task GetData()
        {
            _dataError = false;
            await RemoveBannerNotification();

            try
            {
                await _equipmentService.GetEquipment();
                await _notificationService.GetNotifications();
            }
            catch (Exception)
            {
                _dataError = true;
                DisplayBannerNotification("Failed to retrieve data.");
            }
        }

        private async Task LoadLocalData()
        {
            Equipment = new ObservableCollection<EquipmentModel>(await _equipmentService.GetLocalEquipmentAsync());

            // Customer alerts are those with no equipment; duplicates by Id are skipped so a
            // second read never doubles an entry.
            var localNotifications = await _notificationService.GetLocalNotificationsAsync();
            foreach (var localNotification in localNotifications.Where(p => !p.ExternalEquipmentId.HasValue))
            {
                if (!Notifications.Any(x => x.Id == localNotification.Id))
                {
                    Notifications.Add(localNotification);
                }
            }

            Notifications = new ObservableCollection<NotificationModel>(Notifications.OrderByDescending(p => p.DateTimeAdded).Take(5));
        }

        #endregion
    }
}

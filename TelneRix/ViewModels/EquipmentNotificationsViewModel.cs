/*
 * Keeps the notification list for the selected equipment, showing stored notifications first and
 * then refreshing from the server after the current user is authenticated again. Messages from
 * other view models set the equipment and trigger reloads. Connectivity changes show or clear a
 * banner and reload when the network returns. ReloadData drives the sequence: clear, load local,
 * authenticate and fetch, load local again, with each load merging by Id and keeping only the five
 * newest. Selecting or removing a notification updates storage and the entry with the same Id in
 * WorksheetViewModel's list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using mivara.net;
using TelneRix.Helpers;
using TelneRix.Models;
using TelneRix.Services;
using TelneRix.Views;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace TelneRix.ViewModels
{
    public class EquipmentNotificationsViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// Holds the task started by the constructor, which registers messages, builds commands and
        /// subscribes to connectivity changes.
        /// </summary>
        private Task _initialise;
        private readonly INotificationService _notificationService;
        private readonly IMessenger _messenger;
        private readonly IUserService _userService;
        /// <summary>
        /// Set when the last notification fetch failed; while it is set, RemoveBannerNotification
        /// keeps the banner up. GetNotifications resets it at the start of each fetch.
        /// </summary>
        private bool _notificationError;
        private ObservableCollection<NotificationModel> _notifications;
        private ICommand _notificationItemSelectedCommand;
        private ICommand _openNotificationCommand;
        private ICommand _removeNotificationCommand;
        private EquipmentModel _selectedEquipment;
        private bool _isBusy;
        private bool _showNotificationBanner;
        private string _bannerText;
        private string _nextServiceText;
        /// <summary>
        /// Backs LoadingPage, which guards NotificationSelected so repeated taps push only one page
        /// while a navigation is in progress.
        /// </summary>
        private bool _loadingNewPage;

        #endregion

        #region Properties

        public Task Initialise
        {
            get { return _initialise; }
            set
            {
                if (_initialise == value) return;
                _initialise = value;
                OnPropertyChanged(nameof(Initialise));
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

        public ICommand NotificationItemSelectedCommand
        {
            get { return _notificationItemSelectedCommand; }
            set
            {
                if (_notificationItemSelectedCommand == value) return;
                _notificationItemSelectedCommand = value;
                OnPropertyChanged(nameof(NotificationItemSelectedCommand));
            }
        }

        public ICommand OpenNotificationCommand
        {
            get { return _openNotificationCommand; }
            set
            {
                if (_openNotificationCommand == value) return;
                _openNotificationCommand = value;
                OnPropertyChanged(nameof(OpenNotificationCommand));
            }
        }

        public ICommand RemoveNotificationCommand
        {
            get { return _removeNotificationCommand; }
            set
            {
                if (_removeNotificationCommand == value) return;
                _removeNotificationCommand = value;
                OnPropertyChanged(nameof(RemoveNotificationCommand));
            }
        }

        public EquipmentModel SelectedEquipment
        {
            get { return _selectedEquipment; }
            set
            {
                if (_selectedEquipment == value) return;
                _selectedEquipment = value;
                OnPropertyChanged(nameof(SelectedEquipment));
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

        public string NextServiceText
        {
            get { return _nextServiceText; }
            set
            {
                if (string.Equals(_nextServiceText, value, StringComparison.Ordinal)) return;
                _nextServiceText = value;
                OnPropertyChanged(nameof(NextServiceText));
            }
        }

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

        #endregion

        #region Contructors

        /// <summary>
        /// Notifications is created before Init so the message handlers that clear it or add to it
        /// always find a collection.
        /// </summary>
        public EquipmentNotificationsViewModel(INotificationService notificationService, IMessenger messenger, IUserService userService)
        {
            _notificationService = notificationService;
            _messenger = messenger;
            _userService = userService;
            Notifications = new ObservableCollection<NotificationModel>();
            Initialise = Init();
        }

        #endregion

        #region Commands / Event Handlers

        private async Task InitialiseCommands()
        {
            // The item-selected and open commands run the same handler, so tapping a row and an
            // explicit open behave the same way.
            NotificationItemSelectedCommand = new Command<NotificationModel>(async notification =>
            {
                await NotificationSelected(notification);
            });

            OpenNotificationCommand = new Command<NotificationModel>(async notification =>
            {
                await NotificationSelected(notification);
            });

            RemoveNotificationCommand = new Command<NotificationModel>(async notification =>
            {
                await RemoveNotification(notification);
            });
        }

        /// <summary>
        /// Marks an unread notification as read and saves that, copies the flag onto
        /// WorksheetViewModel's entry with the same Id, then hands the notification to the detail
        /// page and navigates to it.
        /// </summary>
        private async Task NotificationSelected(NotificationModel notification)
        {
            if (notification == null)
            {
                return;
            }

            // LoadingPage stays true until PushAsync completes, so a second tap in that window is
            // ignored.
            if (!LoadingPage)
            {
                LoadingPage = true;
                if (!notification.Read)
                {
                    notification.Read = true;
                    await _notificationService.UpdateNotificationAsync(notification);

                    // The worksheet's list is searched by Id rather than by reference, so its read
                    // flag is set on its own entry.
                    var worksheet = SimpleIoc.Default.GetInstance<WorksheetViewModel>();
                    if (worksheet != null)
                    {
                        var worksheetNotification = worksheet.Notifications.FirstOrDefault(p => p.Id == notification.Id);
                        if (worksheetNotification != null)
                        {
                            worksheetNotification.Read = true;
                        }
                    }
                }

                // Sent before the push on the "SelectedNotification" token, which
                // NotificationViewModel listens on to fill its alert text.
                _messenger.Send(notification, "SelectedNotification");
                await App.Navigation.PushAsync(new NotificationView());
                LoadingPage = false;
            }
        }

        /// <summary>
        /// Deletes from the database and from local storage first, so if either call throws,
        /// neither list changes. After that the item leaves this list, and the worksheet entry with
        /// the same Id is removed as well.
        /// </summary>
        private async Task RemoveNotification(NotificationModel notification)
        {
            if (notification == null)
            {
                return;
            }

            await _notificationService.DeleteDatabaseNotificationAsync(notification);
            await _notificationService.DeleteLocalNotificationAsync(notification);

            Notifications.Remove(notification);

            var worksheet = SimpleIoc.Default.GetInstance<WorksheetViewModel>();
            if (worksheet != null)
            {
                var worksheetNotification = worksheet.Notifications.FirstOrDefault(p => p.Id == notification.Id);
                if (worksheetNotification != null)
                {
                    worksheet.Notifications.Remove(worksheetNotification);
                }
            }
        }

        #endregion

        #region Methods

        private async Task InitialiseMessenger()
        {
            // Reloads when told the equipment notifications view is loading. NextServiceText is
            // cleared first so text for earlier equipment does not remain when no equipment is
            // set.
            _messenger.Register<NotificationMessage>(this, async (message) =>
            {
                if (message.Notification == "LoadEquipmentNotificationsView")
                {
                    NextServiceText = string.Empty;
                    await ReloadData();
                }
            });

            // Only stores the equipment; its notifications are loaded when one of the reload
            // messages arrives. A null message is ignored, keeping the earlier selection.
            _messenger.Register<EquipmentModel>(this, "SelectedEquipment", async (message) =>
            {
                if (message != null)
                {
                    NextServiceText = string.Empty;
                    SelectedEquipment = message;
                }
            });

            // A Xamarin.Forms MessagingCenter subscription, separate from the MvvmLight messenger,
            // for "ReloadView" messages whose sender is typed as object.
            MessagingCenter.Subscribe<object>(this, "ReloadView", async (sender) =>
            {
                NextServiceText = string.Empty;
                await ReloadData();
            });

            // A second NotificationMessage registration; on logout it swaps in an empty
            // collection, which raises PropertyChanged for Notifications.
            _messenger.Register<NotificationMessage>(this, async (message) =>
            {
                if (message.Notification == "Logout")
                {
                    Notifications = new ObservableCollection<NotificationModel>();
                }
            });
        }

        /// <summary>
        /// Local data is loaded before the network round trip so stored items appear without
        /// waiting. The second local load reads storage again after the fetch and adds only Ids not
        /// already shown.
        /// </summary>
        private async Task ReloadData()
        {
            await RemoveNotifications();
            await LoadLocalNotifications();
            await AuthenticateUser();
            await LoadLocalNotifications();
        }

        /// <summary>
        /// Started from the constructor; its task is kept in Initialise.
        /// </summary>
        private async Task Init()
        {
            await InitialiseMessenger();
            await InitialiseCommands();
            CrossConnectivity.Current.ConnectivityChanged += Connectivity_ConnectivityChanged;
        }

        /// <summary>
        /// On reconnect it clears the banner, unless a fetch error holds it, and reloads
        /// everything. On loss it shows "No Network." and leaves the list as it is.
        /// </summary>
        private async void Connectivity_ConnectivityChanged(object sender, EventArgs e)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                await RemoveBannerNotification();
                await ReloadData();
            }
            else
            {
                await DisplayBannerNotification("No Network.");
            }
        }

        /// <summary>
        /// Shared by connectivity loss and fetch failures; whichever runs last sets the text.
        /// </summary>
        private async Task DisplayBannerNotification(string bannerText)
        {
            ShowNotificationBanner = true;
            BannerText = bannerText;
        }

        private async Task RemoveBannerNotification()
        {
            // Leaves a fetch-failure banner showing even after the network comes back, until the
            // next fetch clears the flag.
            if (_notificationError)
            {
                return;
            }

            ShowNotificationBanner = false;
            BannerText = string.Empty;
        }

        private async Task RemoveNotifications()
        {
            Notifications.Clear();
        }

        /// <summary>
        /// Logs in again with the stored username and password, fetches notifications, then records
        /// the iOS push ID and saves the user. If reading the current user throws, it returns with
        /// no banner, and a null user skips everything without a banner.
        /// </summary>
        private async Task AuthenticateUser()
        {
            IsBusy = true;
            await RemoveBannerNotification();

            var error = false;
            var bannerText = string.Empty;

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
                    await GetNotifications();

                    // Reached only when authentication did not throw. GetNotifications catches its
                    // own errors, so a failed fetch still lets the push ID update run.
                    user.IosNotificationId = iOS.iOSPushId;
                    await _userService.UpdateUserPushIds(user);
                    await _userService.CreateUserAsync(user);
                }
                catch (MobileException)
                {
                    error = true;
                    bannerText = "Failed to connect.";
                }
                catch (HttpRequestException)
                {
                    error = true;
                    bannerText = "Failed to connect.";
                }
                catch (Exception)
                {
                    error = true;
                    bannerText = "Failed to connect.";
                }
            }

            if (error)
            {
                await DisplayBannerNotification(bannerText);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Fetches server notifications for SelectedEquipment's ExternalEquipmentId, but nothing is
        /// added to Notifications here. In ReloadData the list is refilled by the
        /// LoadLocalNotifications call that follows. Without equipment the fetch is skipped and no
        /// error is raised.
        /// </summary>
        private async Task GetNotifications()
        {
            IsBusy = true;

            // Reset before the fetch so a banner from an earlier failure is cleared here.
            _notificationError = false;

            await RemoveBannerNotification();
            var bannerText = string.Empty;

            if (SelectedEquipment != null)
            {
                // The service text is refreshed before the call so it shows even when the fetch
                // fails.
                SetServiceText();

                try
                {
                    await _notificationService.GetNotificationsForEquipment(SelectedEquipment.ExternalEquipmentId);
                }
                catch (MobileException)
                {
                    bannerText = "Failed to retrieve notifications.";
                    _notificationError = true;
                }
                catch (HttpRequestException)
                {
                    bannerText = "Failed to retrieve notifications.";
                    _notificationError = true;
                }
                catch (Exception)
                {
                    bannerText = "Failed to retrieve notifications.";
                    _notificationError = true;
                }
            }

            if (_notificationError)
            {
                await DisplayBannerNotification(bannerText);
            }

            IsBusy = false;
        }

        /// <summary>
        /// Without SelectedEquipment nothing is loaded, so after ReloadData the list stays empty.
        /// </summary>
        private async Task LoadLocalNotifications()
        {
            if (SelectedEquipment != null)
            {
                SetServiceText();

                var localNotifications = await _notificationService.GetLocalNotificationsForEquipmentAsync(SelectedEquipment.ExternalEquipmentId);
                var orderedList = await OrderNotifications(localNotifications);

                foreach (var localNotification in orderedList)
                {
                    // Ids already in the list are skipped, so the second load in ReloadData does
                    // not duplicate items from the first.
                    if (!Notifications.Any(x => x.Id == localNotification.Id))
                    {
                        Notifications.Add(localNotification);
                    }
                }

                // The merge can go past five items or break date order, so the whole list is
                // ordered and trimmed again. Assigning a new collection raises PropertyChanged for
                // Notifications. For example, 4 shown items plus 3 new local ones make 7, which is
                // cut to the 5 newest.
                Notifications = new ObservableCollection<NotificationModel>(await OrderNotifications(Notifications.ToList()));
            }
        }

        #endregion

        #region Cleanup / Ordering

        /// <summary>
        /// Returns a new list sorted newest first by DateTimeAdded and cut to five entries. The
        /// caller's list is not modified, because the sort builds a separate list.
        /// </summary>
        private async Task<List<NotificationModel>> OrderNotifications(List<NotificationModel> notifications)
        {
            var totalNotifications = notifications.Count;

            // Order by date
            notifications = notifications.OrderByDescending(p => p.DateTimeAdded).ToList();

            // Display only latest five
            for (var i = totalNotifications - 1; i >= 5; i--)
            {
                // Removing from the end keeps earlier indexes valid: with 8 items, indexes 7, 6
                // and 5 are removed, leaving the five newest. With 5 or fewer items the loop does
                // not run.
                notifications.RemoveAt(i);
            }

            return notifications;
        }

        #endregion

        /// <summary>
        /// Builds two lines, the target month name and the last service date, with fallback text
        /// when either is missing.
        /// </summary>
        private void SetServiceText()
        {
            if (SelectedEquipment != null)
            {
                var stringBuilder = new StringBuilder();
                // GetMonthName accepts 1 to 13, and zero or below is treated as no target month.
                // For example, 3 gives "March" under an English culture.
                if (SelectedEquipment.EquipmentTargetMonth > 0)
                {
                    stringBuilder.AppendLine($"Your next service is due: {CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(SelectedEquipment.EquipmentTargetMonth)}.");
                }
                else
                {
                    stringBuilder.AppendLine($"Your next service is due: No Date Found.");
                }

                if (SelectedEquipment.LastServiceDate != null)
                {
                    // The "d" format gives the current culture's short date pattern.
                    stringBuilder.AppendLine($"Last Service Date: {SelectedEquipment.LastServiceDate:d}.");
                }
                else
                {
                    stringBuilder.AppendLine($"There is no service history for this equipment.");
                }

                NextServiceText = stringBuilder.ToString();
            }
        }
    }
}

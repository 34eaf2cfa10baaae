/*
 * Backs a login screen. It holds the entered username and password, a busy flag and a version
 * label, and exposes a login command. The constructor stores the user service and messenger, sets
 * the logo and version, then starts Init, which creates the command. Running the command calls
 * CheckLogin. CheckLogin authenticates with both fields, attaches push ids to the returned user,
 * passes it to UpdateUserPushIds and CreateUserAsync, sends a message to load the worksheet view
 * and pops the modal page. Failures become alerts chosen by exception message.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using mivara.net;
using TelneRix.Helpers;
using TelneRix.Models;
using TelneRix.Services;
using TelneRix.Views;
using Xamarin.Forms;

namespace TelneRix.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        #region Public Properties

        /// <summary>
        /// Holds the task returned by Init so callers can await command setup. Assigning the same
        /// task again raises no change notice.
        /// </summary>
        public Task Initialise
        {
            get { return _initialise; }
            set
            {
                if (_initialise == value)
                {
                    return;
                }

                _initialise = value;
                OnPropertyChanged("Initialise");
            }
        }

        public ICommand LogInCommand
        {
            get { return _logInCommand; }
            set
            {
                if (_logInCommand == value)
                {
                    return;
                }

                _logInCommand = value;
                OnPropertyChanged("LogInCommand");
            }
        }

        public string Username
        {
            get { return _username; }
            set
            {
                // Ordinal comparison makes any case change count as a change: "abc" to "ABC"
                // notifies, while null to null does not.
                if (string.Equals(_username, value, StringComparison.Ordinal))
                {
                    return;
                }

                _username = value;
                OnPropertyChanged("Username");
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                if (string.Equals(_password, value, StringComparison.Ordinal))
                {
                    return;
                }

                _password = value;
                OnPropertyChanged("Password");
            }
        }

        public string LogoSource
        {
            get { return _logoSource; }
            set
            {
                if (string.Equals(_logoSource, value, StringComparison.Ordinal))
                {
                    return;
                }

                _logoSource = value;
                OnPropertyChanged("LogoSource");
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                if (_isBusy == value)
                {
                    return;
                }

                _isBusy = value;
                // PinEnabled has no setter and is computed from IsBusy, so its notice is raised
                // here. Without it, bound views would keep a stale value.
                OnPropertyChanged("PinEnabled");
                OnPropertyChanged("IsBusy");
            }
        }

        public string Version
        {
            get { return _versionLabel; }
            set
            {
                if (string.Equals(_versionLabel, value, StringComparison.Ordinal))
                {
                    return;
                }

                _versionLabel = value;
                OnPropertyChanged("Version");
            }
        }

        /// <summary>
        /// True only while no login attempt is running.
        /// </summary>
        public bool PinEnabled
        {
            get { return !IsBusy; }
        }

        #endregion

        #region Constructor

        public LoginViewModel(IUserService userService, IMessenger messenger)
        {
            _userService = userService;
            _messenger = messenger;
            LogoSource = "HATLogo.png";
            
            // Resolved from the default SimpleIoc container rather than passed in. If none is
            // available, Version stays null.
            var infoService = SimpleIoc.Default.GetInstance<IInfoService>();
            if (infoService != null)
            {
                // Only iOS and Android set a label, and each reads a different property. For
                // example, a value of 1.2 becomes "v1.2". On other platforms Version stays null.
                switch (Device.OS)
                {
                    case TargetPlatform.iOS:
                        Version = string.Format("v{0}", infoService.Version);
                        break;
                    case TargetPlatform.Android:
                        Version = string.Format("v{0}", infoService.AppVersionName);
                        break;
                }
            }
            
            // InitialiseCommands contains no await, so Init finishes synchronously. LogInCommand
            // is therefore set, and this task already complete, before the constructor returns.
            Initialise = Init();
        }
        #endregion

        #region Private Methods

        async Task Init()
        {
            await InitialiseCommands();
        }

        async Task InitialiseCommands()
        {
            // The command parameter is ignored. CheckLogin is async void, so the command does not
            // wait for the login to finish.
            LogInCommand = new Command<string>((string strValue) =>
            {
                CheckLogin();
            });
        }

        async void CheckLogin()
        {
            // Raised before the input check. If either field is blank, nothing else runs and the
            // final assignment clears the flag again.
            IsBusy = true;
                try
                {
                    if (!string.IsNullOrWhiteSpace(Username) &&
                        !string.IsNullOrWhiteSpace(Password))
                    {
                        // Only reached when both Username and Password contain non-whitespace
                        // text.
                        var user =
                            await
                                _userService.AuthenticateUserAsync(Username,
                                    Password);

                        // The entered credentials and both platform push ids are copied onto the
                        // returned user before it is passed to UpdateUserPushIds and then
                        // CreateUserAsync. The same object goes to both calls.
                        user.Username = Username;
                        user.Password = Password;
                        user.IosNotificationId = iOS.iOSPushId;
                        user.AndroidNotificationId = Android.PushId;
                        await _userService.UpdateUserPushIds(user);
                        await _userService.CreateUserAsync(user);
                        // The notification is sent before the modal login page is popped.
                        _messenger.Send(new NotificationMessage("LoadWorkSheetView"));
                        await App.Navigation.PopModalAsync();
                    }

                } 
                catch (MobileException mex)
                {
                    // Exact, case-sensitive match. Only these two texts are shown to the user
                    // as-is; any other message gets the generic alert.
                    if (mex.Message == "The user name or password is incorrect.")
                    {
                        UserDialogs.Instance.Alert(mex.Message, "Unauthorised");
                        IsBusy = false;
                    }
                    else if (mex.Message == "No network available")
                    {
                        UserDialogs.Instance.Alert(mex.Message, "No Network");
                        IsBusy = false;
                    }
                    else
                    {
                        UserDialogs.Instance.Alert("The application failed to log in. Please try again later.", "Oops...");
                        IsBusy = false;
                    }
                }
                catch (HttpRequestException exception)
                {
                
                    if (exception.Message == "The user name or password is incorrect.")
                    {
                        UserDialogs.Instance.Alert(exception.Message, "Unauthorised");
                        IsBusy = false;
                    }
                    else if (exception.Message == "No network available")
                    {
                        UserDialogs.Instance.Alert(exception.Message, "No Network");
                        IsBusy = false;
                    }
                    else
                    {
                        UserDialogs.Instance.Alert("The application failed to log in. Please try again later.", "Oops...");
                        IsBusy = false;
                    }
                }
                catch (Exception ex)
                {
                        if (ex.Message == "The user name or password is incorrect.")
                        {
                            UserDialogs.Instance.Alert(ex.Message, "Unauthorised");
                            IsBusy = false;
                        }
                        else if (ex.Message == "No network available")
                        {
                            UserDialogs.Instance.Alert(ex.Message, "No Network");
                            IsBusy = false;
                        }
                        else
                        {
                            UserDialogs.Instance.Alert("The application failed to log in. Please try again later.", "Oops...");
                            IsBusy = false;
                        }
                }
            // Clears the flag after a success or a skipped check. After a caught failure the flag
            // is already false, and the setter's equality check makes this a no-op.
            IsBusy = false;
            }
        #endregion

        #region Fields

        private Task _initialise;
        /// <summary>
        /// Set once in the constructor and used by CheckLogin for authentication and storage.
        /// </summary>
        private readonly IUserService _userService;
        /// <summary>
        /// Used only to send the message that loads the worksheet view after a successful login.
        /// </summary>
        private readonly IMessenger _messenger;
        private ICommand _logInCommand;
        private string _username;
        private string _password;
        private string _logoSource;
        private bool _isBusy;
        private string _versionLabel;
        #endregion
    }
}

/*
 * Shows the text of the notification chosen in the equipment list. Init registers on the MvvmLight
 * messenger for NotificationModel messages on the "SelectedNotification" token and copies the
 * short and long alert messages into bindable properties.
 */
using System;
using GalaSoft.MvvmLight.Messaging;
using TelneRix.Models;

namespace TelneRix.ViewModels
{
    public class NotificationViewModel : BaseViewModel
    {
        private readonly IMessenger _messenger;

        #region Fields

        private string _alertMessage;
        private string _alertLongMessage;

        #endregion

        #region Properties

        public string AlertMessage
        {
            get { return _alertMessage; }
            set
            {
                // The ordinal comparison skips PropertyChanged when the same text arrives again,
                // as when the same notification is reopened.
                if (string.Equals(_alertMessage, value, StringComparison.Ordinal)) return;
                _alertMessage = value;
                OnPropertyChanged(nameof(AlertMessage));
            }
        }

        public string AlertLongMessage
        {
            get { return _alertLongMessage; }
            set
            {
                if (string.Equals(_alertLongMessage, value, StringComparison.Ordinal)) return;
                _alertLongMessage = value;
                OnPropertyChanged(nameof(AlertLongMessage));
            }
        }
        #endregion

        #region Contructors

        public NotificationViewModel(IMessenger messenger)
        {
            _messenger = messenger;
            Init();
        }

        #endregion

        private void Init()
        {
            _messenger.Register<NotificationModel>(
                this,
                "SelectedNotification",
                async (message) =>
                {
                    // A null message is ignored, so the page keeps the text it last received. Each
                    // later message replaces both strings.
                    if (message != null)
                    {
                        AlertMessage = message.AlertMessage;
                        AlertLongMessage = message.AlertLongMessage;
                    }
                });
        }
    }
}

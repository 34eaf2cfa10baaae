using System;
using Xamarin.Forms;

namespace TelneRix.Views
{
    public partial class RequestAppointmentView : ContentPage
    {
        /// <summary>
        /// Local to this page; nothing shown passes it to the view model.
        /// </summary>
        private bool _cleaningRequired;

        public RequestAppointmentView()
        {
            InitializeComponent();
            BindingContext = App.Locator.RequestAppointment;
        }

        #region Bindings

        private bool CleaningRequired
        {
            get { return _cleaningRequired; }
            set
            {
                if (_cleaningRequired == value) return;
                _cleaningRequired = value;
                OnPropertyChanged(nameof(CleaningRequired));
            }
        }

        #endregion
        #region Events

        /// <summary>
        /// Toggles the flag and swaps the checkbox image to match it.
        /// </summary>
        private void CheckCleaningRequired(object sender, EventArgs e)
        {
            if (CleaningRequired)
            {
                cleaningRequiredImage.Source = "Unchecked.png";
                CleaningRequired = false;
            }            
            else
            {
                cleaningRequiredImage.Source = "Checked.png";
                CleaningRequired = true;
            }        
        }

        /// <summary>
        /// The four time slot handlers act as a radio group: each checks its own image and unchecks
        /// the other three. Only the images change; the chosen slot is not stored in any field.
        /// </summary>
        private void CheckFirstTimeSlot(object sender, EventArgs e)
        {            
            firstTimeSlotImage.Source = "Checked.png";
            amTimeSlotImage.Source = "Unchecked.png";
            pmTimeSlotImage.Source = "Unchecked.png";
            anyTimeSlotImage.Source = "Unchecked.png";                  
        }

        private void CheckAMTimeSlot(object sender, EventArgs e)
        {
            firstTimeSlotImage.Source = "Unchecked.png";
            amTimeSlotImage.Source = "Checked.png";
            pmTimeSlotImage.Source = "Unchecked.png";
            anyTimeSlotImage.Source = "Unchecked.png";
        }

        private void CheckPMTimeSlot(object sender, EventArgs e)
        {
            firstTimeSlotImage.Source = "Unchecked.png";
            amTimeSlotImage.Source = "Unchecked.png";
            pmTimeSlotImage.Source = "Checked.png";
            anyTimeSlotImage.Source = "Unchecked.png";
        }

        private void CheckAnyTimeSlot(object sender, EventArgs e)
        {
            firstTimeSlotImage.Source = "Unchecked.png";
            amTimeSlotImage.Source = "Unchecked.png";
            pmTimeSlotImage.Source = "Unchecked.png";
            anyTimeSlotImage.Source = "Checked.png";
        }

        #endregion
    }
}

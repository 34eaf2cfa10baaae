/*
 * Handles taps on a page that collects appointment preferences: one handler toggles a cleaning
 * flag and four others pick a single time slot. Each handler swaps checkbox images directly and
 * writes the choice into the view model taken from App.Locator. That view model is also the page's
 * binding context, so the constructor must set it before any tap arrives.
 */
using System;
using TelneRix.ViewModels;
using Xamarin.Forms;

namespace TelneRix.Views
{
    public partial class RequestAppointmentView : ContentPage
    {
        private readonly RequestAppointmentViewModel _viewModel;

        /// <summary>
        /// Starts false, so the first tap on the cleaning checkbox sets it to true.
        /// </summary>
        private bool _cleaningRequired;

        public RequestAppointmentView()
        {
            InitializeComponent();
            // Both the bindings and the handlers use this one instance, so a choice made by
            // tapping reaches the same object the page binds to.
            BindingContext = _viewModel = App.Locator.RequestAppointment;
        }

        #region Bindings

        private bool CleaningRequired
        {
            get { return _cleaningRequired; }
            set
            {
                // Skips the view model write and the change notification when nothing changed; the
                // toggle handler always flips the value, so its calls pass this check.
                if (_cleaningRequired == value) return;
                _cleaningRequired = value;
                // Every change goes through this setter, so the page flag and the view model flag
                // stay equal.
                _viewModel.CleaningRequired = value;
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
        /// the other three, and passes the chosen slot to the view model.
        /// </summary>
        private void CheckFirstTimeSlot(object sender, EventArgs e)
        {
            // No handler clears the slot, so once one is picked, exactly one slot stays selected.
            _viewModel.PreferedTimeSlot = "First";
            firstTimeSlotImage.Source = "Checked.png";
            amTimeSlotImage.Source = "Unchecked.png";
            pmTimeSlotImage.Source = "Unchecked.png";
            anyTimeSlotImage.Source = "Unchecked.png";                  
        }

        private void CheckAMTimeSlot(object sender, EventArgs e)
        {
            _viewModel.PreferedTimeSlot = "AM";
            firstTimeSlotImage.Source = "Unchecked.png";
            amTimeSlotImage.Source = "Checked.png";
            pmTimeSlotImage.Source = "Unchecked.png";
            anyTimeSlotImage.Source = "Unchecked.png";
        }

        private void CheckPMTimeSlot(object sender, EventArgs e)
        {
            _viewModel.PreferedTimeSlot = "PM";
            firstTimeSlotImage.Source = "Unchecked.png";
            amTimeSlotImage.Source = "Unchecked.png";
            pmTimeSlotImage.Source = "Checked.png";
            anyTimeSlotImage.Source = "Unchecked.png";
        }

        private void CheckAnyTimeSlot(object sender, EventArgs e)
        {
            _viewModel.PreferedTimeSlot = "Any";
            firstTimeSlotImage.Source = "Unchecked.png";
            amTimeSlotImage.Source = "Unchecked.png";
            pmTimeSlotImage.Source = "Unchecked.png";
            anyTimeSlotImage.Source = "Checked.png";
        }

        #endregion
    }
}

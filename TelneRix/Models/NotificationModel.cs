/*
 * Holds one alert as a SQLite row keyed by Id, with the equipment it concerns optional.
 */
using System;
using System.ComponentModel;
using SQLite;

namespace TelneRix.Models
{
    /// <summary>
    /// Read raises PropertyChanged, so a row shows the alert read when another screen marks it.
    /// </summary>
    public class NotificationModel : INotifyPropertyChanged
    {
        private bool _read;

        public event PropertyChangedEventHandler PropertyChanged;

        [PrimaryKey]
        public int Id { get; set; }
        public string AlertMessage { get; set; }
        public string AlertLongMessage { get; set; }
        /// <summary>
        /// Null when the alert concerns no equipment.
        /// </summary>
        public int? ExternalEquipmentId { get; set; }
        public DateTime DateTimeAdded { get; set; }

        public bool Read
        {
            get { return _read; }
            set
            {
                // Returning early on an unchanged value means setting Read to what it already
                // holds raises no PropertyChanged, so bound views do nothing.
                if (_read == value) return;
                _read = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Read)));
            }
        }
    }
}

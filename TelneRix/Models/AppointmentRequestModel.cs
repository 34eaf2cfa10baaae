using System;
using SQLite;

namespace TelneRix.Models
{
    public class AppointmentRequestModel
    {
        [PrimaryKey]
        public int Id { get; set; }
        public DateTime RequestedDate { get; set; }
        public string PreferedTimeSlot { get; set; }
        public int UserId { get; set; }
        public int AppointmentRequestStatusId { get; set; }
        public string Notes { get; set; }
        public bool CleaningRequired { get; set; }
    }
}

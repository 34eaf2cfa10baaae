/*
 * Holds an appointment status as an id, a status and a description.
 */
namespace mivara.net.Models
{
    public class AppointmentRequestStatus
    {
        public int Id { get; set; }

        public string Status { get; set; }

        public string StatusDescription { get; set; }
    }
}

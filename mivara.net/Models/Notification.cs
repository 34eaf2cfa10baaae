/*
 * Carries a notification's short and long alert text, an optional equipment id, its user, sent
 * flag and time added.
 */
using System;

namespace mivara.net.Models
{
    public class Notification
    {
        public int Id { get; set; }
        public string AlertMessage { get; set; }
        public string AlertLongMessage { get; set; }
        public int? ExternalEquipmentId { get; set; }
        public int UserId { get; set; }
        public User User { get; set; }
        public bool NotificationSent { get; set; }
        public DateTime DateTimeAdded { get; set; }
    }
}

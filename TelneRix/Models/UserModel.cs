using SQLite;

namespace TelneRix.Models
{
    /// <summary>
    /// The signed-in user as stored on the device, with the credentials used to sign in again.
    /// </summary>
    public class UserModel
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string UserId { get; set; }
        public int ExternalReference { get; set; }
        public string ExternalReferenceName { get; set; }
        public string IosNotificationId { get; set; }
        public string AndroidNotificationId { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }
}

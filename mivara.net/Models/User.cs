/*
 * Maps a user to JSON, keeping the string "aspUserId" apart from the numeric "id".
 */
using Newtonsoft.Json;

namespace mivara.net.Models
{
    public class User
    {
        /// <summary>
        /// This is a string, unlike the int Id below.
        /// </summary>
        [JsonProperty("aspUserId")]
        public string UserId { get; set; }

        [JsonProperty("externalRef")]
        public int ExternalReference { get; set; }

        [JsonProperty("externalRefName")]
        public string ExternalReferenceName { get; set; }

        /// <summary>
        /// Newtonsoft writes the mixed-case name "notificationIdioS" exactly as given.
        /// </summary>
        [JsonProperty("notificationIdioS")]
        public string IosNotificationId { get; set; }

        [JsonProperty("notificationIdAndroid")]
        public string AndroidNotificationId { get; set; }
        [JsonProperty("id")]
        public int Id { get; set; }
    }
}

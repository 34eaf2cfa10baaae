using Newtonsoft.Json;

namespace mivara.net.Models
{
    /// <summary>
    /// The token answer; only the access token is read.
    /// </summary>
    public class Token
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }
}

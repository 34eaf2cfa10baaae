/*
 * Maps an error body; its "error_description" field is read into Message.
 */
using Newtonsoft.Json;

namespace mivara.net.Models
{
    public class ErrorResponse
    {
        [JsonProperty("error")]
        public string Error { get; set; }

        [JsonProperty("error_description")]
        public string Message { get; set; }
    }
}

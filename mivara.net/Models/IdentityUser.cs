/*
 * Plain data holder carrying two settable strings, Id and Username, with no validation.
 */
namespace mivara.net.Models
{
    public class IdentityUser
    {
        public string Id{ get; set; }

        public string Username{ get; set; }
    }
}

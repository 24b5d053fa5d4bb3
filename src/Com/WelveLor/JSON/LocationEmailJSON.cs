/*
 * Wraps one Email string; LocationJSON keeps a list of these.
 */
namespace com.welvelor.JSON
{
   public class LocationEmailJSON
    {
        public string Email { get; set; }

    }
}

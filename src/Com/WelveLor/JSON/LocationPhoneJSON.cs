/*
 * Wraps one Phone string; LocationJSON keeps a list of these.
 */
namespace com.welvelor.JSON
{
   public class LocationPhoneJSON
    {
        public string Phone { get; set; }
    }
}

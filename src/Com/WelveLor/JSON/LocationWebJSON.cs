/*
 * Wraps one Web string; LocationJSON keeps a list of these.
 */
namespace com.welvelor.JSON
{
   public class LocationWebJSON
    {
        public string Web { get; set; }

    }
}

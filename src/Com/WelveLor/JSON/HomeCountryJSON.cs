/*
 * Wraps a single CountryCode string as a settable property.
 */
namespace com.welvelor.JSON
{
   public class HomeCountryJSON
    {
        public string CountryCode { get; set; }
    }
}

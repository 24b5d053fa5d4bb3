/*
 * Maps a state code and state name to a country code.
 */
namespace com.welvelor.JSON
{
   public class CountryStateJSON
    {

        public string CountryCode { get; set; }

        public string StateCode { get; set; }

        public string State { get; set; }

    }
}

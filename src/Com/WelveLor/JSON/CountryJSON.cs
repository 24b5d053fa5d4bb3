/*
 * Holds a country Name with its IsoCode2 and IsoCode3 strings.
 */
namespace com.welvelor.JSON
{
    public class CountryJSON
    {
        public string Name { get; set; }
        public string IsoCode2 { get; set; }
        public string IsoCode3 { get; set; }
    }
}

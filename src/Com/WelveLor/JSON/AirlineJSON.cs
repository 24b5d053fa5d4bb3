/*
 * Plain data holder for an airline's IATACode, ICAOCode and Name strings.
 */
namespace com.welvelor.JSON
{
    public class AirlineJSON
    {
        public string IATACode { get; set; }

        public string ICAOCode { get; set; }

        public string Name { get; set; }
    }
}

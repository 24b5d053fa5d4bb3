/*
 * Pairs a TravellerGUID with that traveller's TravelTrackingType string.
 */
namespace com.welvelor.JSON
{
    public class TravellerSettingsJSON
    {

        public string TravellerGUID { get; set; }

        public string TravelTrackingType { get; set; }
    }
}

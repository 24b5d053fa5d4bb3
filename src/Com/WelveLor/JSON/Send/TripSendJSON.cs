/*
 * Identifies a trip and its traveller by GUID strings, with a name and description.
 */
namespace com.welvelor.JSON.Send
{
    public class TripSendJSON
    {
        public string TravellerGUID { get; set; }

        public string TripGUID { get; set; }

        public string TripName { get; set; }

        public string TripDescription { get; set; }

    }
}

using System;

namespace com.welvelor.JSON.Send
{
    /// <summary>
    /// Stay as sent, with its UTC check-in and check-out times.
    /// </summary>
    public class TripAccommodationSendJSON
    {
        public string TripGUID { get; set; }
        public string TripAccommodationGUID { get; set; }
        public string TravellerGUID { get; set; }
        public int LocationID { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}

using System;

namespace com.welvelor.JSON.Send
{
    /// <summary>
    /// Activity as sent, with its UTC start and end times.
    /// </summary>
    public class TripActivitySendJSON
    {
        public string TripGUID { get; set; }
        public string TripActivityGUID { get; set; }
        public string TravellerGUID { get; set; }
        public int LocationID { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Description { get; set; }
    }
}

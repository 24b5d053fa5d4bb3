using System;

namespace com.welvelor.JSON
{
    /// <summary>
    /// Activity as received, with UTC start and end times and its location.
    /// </summary>
    public class TripActivityJSON
    {
        public int TripActivityID { get; set; }
        public string TripActivityGUID { get; set; }
        public int TripID { get; set; }
        public string TripGUID { get; set; }
        public int LocationID { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public int ModifiedBy { get; set; }
        public DateTime LastModified { get; set; }
    }
}

using System;

namespace com.welvelor.UI.Trip
{
    /// <summary>
    /// One start or end of a leg, stay, rental or activity, with its local and UTC time and the
    /// location where it happens. SegmentType is "Start" or "End".
    /// </summary>
    public class SegmentPart
    {
        public SegmentPart(object tripSegment, DateTime eventDateTime, DateTime eventDateTimeUTC, int locationID, string segmentType)
        {
            TripSegement = tripSegment;
            EventDateTime = eventDateTime;
            EventDateTimeUTC = eventDateTimeUTC;
            LocationID = locationID;
            SegmentType = segmentType;
        }

        /// <summary>
        /// The TripLeg, TripAccommodation, TripVehicle or TripActivity this part belongs to.
        /// </summary>
        public object TripSegement { get; }
        public DateTime EventDateTime { get; }
        public DateTime EventDateTimeUTC { get; }
        public int LocationID { get; }
        public string SegmentType { get; }
    }
}

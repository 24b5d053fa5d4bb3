/*
 * Vehicle payload for a trip: trip, vehicle and traveller GUIDs, pickup and drop-off dates, and
 * their location IDs.
 */
using System;

namespace com.welvelor.JSON.Send
{
    public class TripVehicleSendJSON
    {
        public string TripGUID { get; set; }

        public string TripVehicleGUID { get; set; }

        public string TravellerGUID { get; set; }

        public DateTime PickupDate { get; set; }

        public DateTime DropOffDate { get; set; }

        public int PickupLocationID { get; set; }

        public int DropOffLocationID { get; set; }

    }
}

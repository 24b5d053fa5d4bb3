/*
 * Full record of one vehicle booking in a trip: IDs and GUIDs, item ID, pickup and drop-off
 * locations and dates, a status and audit fields.
 */
using System;

namespace com.welvelor.JSON
{
    public class TripVehicleJSON
    {
       

        public int TripVehicleID { get; set; }

        public string TripVehicleGUID { get; set; }

        public int TripID { get; set; }

        public string TripGUID { get; set; }

        public int ItemID { get; set; }

        public int PickupLocationID { get; set; }

        public int DropOffLocationID { get; set; }

        /// <summary>
        /// Non-nullable dates default to DateTime.MinValue when unset.
        /// </summary>
        public DateTime PickupDate { get; set; }

        public DateTime DropOffDate { get; set; }
        
        public string Status { get; set; }

        public int ModifiedBy { get; set; }

        public DateTime LastModified { get; set; }

    }
}

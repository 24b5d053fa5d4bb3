/*
 * Maps one vehicle booking of a trip to the TripVehicle SQLite table, keyed by a GUID string
 * created in the constructor. It names pickup and drop-off locations by ID, with both times held
 * in local and UTC form, plus status and sync state.
 */
using SQLite;
using System;

namespace com.welvelor.data
{
	[Table("TripVehicle")]
	public class TripVehicle
	{
		public const String STATUS_CANCELLED = "Cancelled";
        public const String STATUS_OK = "OK";

        public const String STATUS_NOT_STARTED = "Not Started";
        public const String STATUS_IN_PROGRESS = "In Progress";
        public const String STATUS_COMPLETED = "Completed";
        public const String STATUS_EXPIRED = "Expired";

        public const String SYNC_STATUS_SYNCED = "Synced";
        public const String SYNC_STATUS_PENDING = "Pending";

        [PrimaryKey, Column("TripVehicleGUID")]
        public String TripVehicleGUID { get; set; }

        public int TripVehicleID { get; set; }

        public String TripGUID { get; set; }

        public int TripID { get; set; }

        public int PickupLocationID { get; set; }

        public int DropOffLocationID { get; set; }

        /// <summary>
        /// Pickup and drop-off are each kept as a local and a UTC value; nothing here keeps the two
        /// in step.
        /// </summary>
        public DateTime PickupDate { get; set; }

        public DateTime PickupDateUTC { get; set; }

        public DateTime DropOffDate { get; set; }

        public DateTime DropOffDateUTC { get; set; }

        public String Status { get; set; }

        public String SyncStatus { get; set; }

        public int ModifiedBy { get; set; }

        public DateTime LastModified { get; set; }

        /// <summary>
        /// A new booking gets a fresh GUID, ID -1, status Not Started and sync status Pending.
        /// </summary>
        public TripVehicle()
        {
            TripVehicleID = -1;
            TripVehicleGUID = Guid.NewGuid().ToString();
            Status = STATUS_NOT_STARTED;
            SyncStatus = SYNC_STATUS_PENDING;
        }
    }
}

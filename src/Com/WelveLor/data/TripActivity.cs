/*
 * Maps one planned activity of a trip to the TripActivity SQLite table, keyed by a GUID string
 * made in the constructor. It refers to its trip by TripID and TripGUID and to a place by
 * LocationID, with start and end times in local and UTC form.
 */
using SQLite;
using System;

namespace com.welvelor.data
{
	[Table("TripActivity")]
	public class TripActivity
	{
		public const String STATUS_CANCELLED = "Cancelled";
        public const String STATUS_OK = "OK";

        public const String STATUS_NOT_STARTED = "Not Started";
        public const String STATUS_IN_PROGRESS = "In Progress";
        public const String STATUS_COMPLETED = "Completed";
        public const String STATUS_EXPIRED = "Expired";

        public const String SYNC_STATUS_SYNCED = "Synced";
        public const String SYNC_STATUS_PENDING = "Pending";

        /// <summary>
        /// The GUID string is the primary key; TripActivityID is an ordinary column that starts at
        /// -1.
        /// </summary>
        [PrimaryKey, Column("TripActivityGUID")]
        public String TripActivityGUID { get; set; }

        public int TripActivityID { get; set; }

        public int TripID { get; set; }

        public String TripGUID { get; set; }

        public int LocationID { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime StartDateUTC { get; set; }

        public DateTime EndDate { get; set; }

        public DateTime EndDateUTC { get; set; }

        public String Description { get; set; }

        public String Status { get; set; }

        public String SyncStatus { get; set; }

        public int ModifiedBy { get; set; }

        public DateTime LastModified { get; set; }

        /// <summary>
        /// A new activity gets a fresh GUID, ID -1, status Not Started and sync status Pending.
        /// </summary>
        public TripActivity()
        {
            TripActivityID = -1;
            TripActivityGUID = Guid.NewGuid().ToString();
            Status = STATUS_NOT_STARTED;
            SyncStatus = SYNC_STATUS_PENDING;
        }
    }
}

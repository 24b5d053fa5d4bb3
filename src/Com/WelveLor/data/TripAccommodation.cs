/*
 * Maps one accommodation stay of a trip to the TripAccommodation SQLite table, keyed by a GUID
 * string created at construction. It links to its trip by both TripID and TripGUID and records
 * start and end times in local and UTC form.
 */
using SQLite;
using System;

namespace com.welvelor.data
{
	[Table("TripAccommodation")]
	public class TripAccommodation
	{
		/// <summary>
		/// Status values are stored as these literal strings, so changing one breaks matching
		/// against rows already saved.
		/// </summary>
		public const String STATUS_CANCELLED = "Cancelled";
        public const String STATUS_OK = "OK";

        public const String STATUS_NOT_STARTED = "Not Started";
        public const String STATUS_IN_PROGRESS = "In Progress";
        public const String STATUS_COMPLETED = "Completed";
        public const String STATUS_EXPIRED = "Expired";

        public const String SYNC_STATUS_SYNCED = "Synced";
        public const String SYNC_STATUS_PENDING = "Pending";

        [PrimaryKey, Column("TripAccommodationGUID")]
        public String TripAccommodationGUID { get; set; }

        public int TripAccommodationID { get; set; }

        public int TripID { get; set; }

        public String TripGUID { get; set; }

        public int LocationID { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime StartDateUTC { get; set; }

        public DateTime EndDate { get; set; }

        public DateTime EndDateUTC { get; set; }

        /// <summary>
        /// Both are stored as ints; the constructor starts each at 0.
        /// </summary>
        public int CheckedIn { get; set; }

        public int CheckedOut { get; set; }

        public String Status { get; set; }
        
        public String SyncStatus { get; set; }

        public int ModifiedBy { get; set; }

        public DateTime LastModified { get; set; }

        /// <summary>
        /// A new object gets a fresh GUID key, ID -1, status Not Started and sync status Pending.
        /// </summary>
        public TripAccommodation()
        {
            TripAccommodationID = -1;
            TripAccommodationGUID = Guid.NewGuid().ToString();
            CheckedIn = 0;
            CheckedOut = 0;
            Status = STATUS_NOT_STARTED;
            SyncStatus = SYNC_STATUS_PENDING;
        }
    }
}

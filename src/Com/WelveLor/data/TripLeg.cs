/*
 * Maps one travel leg of a trip to the TripLeg SQLite table, keyed by a GUID string made in the
 * constructor. A leg joins a departure and an arrival location by ID and holds UTC times that
 * always carry a value next to local times that may be null. Two separate status strings track its
 * progress and its confirmation, and SyncStatus marks whether it still needs syncing.
 */
using NodaTime;
using SQLite;
using System;

namespace com.welvelor.data
{
	[Table("TripLeg")]
	public class TripLeg
	{
		/// <summary>
		/// Progress values kept in TripLegStatus.
		/// </summary>
		public const String TRIPLEG_STATUS_ARRIVED = "Arrived";
		public const String TRIPLEG_STATUS_CANCELLED = "Cancelled";
        public const String TRIPLEG_STATUS_DIVERTED = "Diverted";
        public const String TRIPLEG_STATUS_NOTSTARTED = "Not Started";
        public const String TRIPLEG_STATUS_INPROGRESS = "In Progress";
        public const String TRIPLEG_STATUS_PENDINGARRIVAL = "Pending Arrival";
        public const String TRIPLEG_STATUS_EXPIRED = "Expired";

        /// <summary>
        /// Values for ConfirmedStatus, kept apart from the progress status.
        /// </summary>
        public const String TRIPLEG_CONFIRMEDSTATUS_CONFIRMED = "Confirmed";
        public const String TRIPLEG_CONFIRMEDSTATUS_UNCONFIRMED = "Unconfirmed";
        public const String TRIPLEG_CONFIRMEDSTATUS_DEVIATION = "Deviation";
        public const String TRIPLEG_CONFIRMEDSTATUS_NA = "N/A";

        public const String SYNC_STATUS_SYNCED = "Synced";
        public const String SYNC_STATUS_PENDING = "Pending";

        [PrimaryKey, Column("TripLegGUID")]
        public String TripLegGUID { get; set; }

        public int TripLegID { get; set; }
        public int TripID { get; set; }

        public String TripGUID { get; set; }

        public int TravelTypeID { get; set; }

        public DateTime DepartureDateUTC { get; set; }

        /// <summary>
        /// Local times are nullable, while the UTC ones are plain DateTime and hold
        /// DateTime.MinValue when never set.
        /// </summary>
        public DateTime? DepartureDate { get; set; }
        
        public DateTime ArrivalDateUTC { get; set; }

        public DateTime? ArrivalDate { get; set; }

        public int DepartureLocationID { get; set; }

        public int ArrivalLocationID { get; set; }

        public Boolean RequiresArrivalVerification { get; set; }

        public String TripLegStatus { get; set; }

        public DateTime? LastCheckIn { get; set; }

        public Boolean Delayed { get; set; }

        public String ConfirmedStatus { get; set; }

        /// <summary>
        /// Null means no tax reason is attached, which is how the constructor leaves it.
        /// </summary>
        public Int32? TaxReasonID { get; set; }

        public String SyncStatus { get; set; }

        public int ModifiedBy { get; set; }

        public DateTime LastModified { get; set; }

        public TripLeg()
        {
            TripLegID = -1;
            TripLegGUID = Guid.NewGuid().ToString();
            RequiresArrivalVerification = false;
            Delayed = false;
            // This empty value is overwritten below by N/A, so a new leg starts with
            // ConfirmedStatus N/A.
            ConfirmedStatus = "";
            TaxReasonID = null;
            // Starts at -1 here, while the other trip item classes leave ModifiedBy at 0.
            ModifiedBy = -1;
            TripLegStatus = TRIPLEG_STATUS_NOTSTARTED;
            ConfirmedStatus = TRIPLEG_CONFIRMEDSTATUS_NA;
            SyncStatus = SYNC_STATUS_PENDING;
        }
    }
}

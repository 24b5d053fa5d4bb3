/*
 * Maps the Trip table, keyed by TripGUID, and holds a trip's status, sync state and overall date
 * range. The constructor gives a new object a fresh GUID and sets it to Pending and Not Started.
 * RecalculateDates loads the trip's legs, activities, accommodations and vehicles by TripGUID,
 * widens StartDate and EndDate to cover them, and then saves the trip through OrmTrip.
 */
using System;
using SQLite;
using com.welvelor.data;
using System.Collections.Generic;

namespace com.welvelor.data
{
    [Table("Trip")]
    public class Trip
    {
        [PrimaryKey, Column("TripGUID")]
        public string TripGUID { get; set; }
        public int TripID { get; set; }
        public string TripName { get; set; }
        public string TripDescription { get; set; }
        public string TripStatus { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool Archived { get; set; }
        public string SyncStatus { get; set; }
        public DateTime? LastModified { get; set; }

        public const string SYNC_STATUS_SYNCED = "Synced";
        public const string SYNC_STATUS_PENDING = "Pending";

        public const string TRIP_STATUS_NOT_STARTED = "Not Started";

        /// <summary>
        /// Each construction draws a new GUID, so a Trip built here never reuses an existing row's
        /// key unless TripGUID is overwritten. TripID -1 and the Pending SyncStatus are its initial
        /// values.
        /// </summary>
        public Trip()
        {
            TripID = -1;
            TripGUID = System.Guid.NewGuid().ToString();
            StartDate = null;
            EndDate = null;
            SyncStatus = SYNC_STATUS_PENDING;
            TripStatus = TRIP_STATUS_NOT_STARTED;
            LastModified = DateTime.UtcNow;
        }

        /// <summary>
        /// Recomputes the earliest start and latest end across all four child kinds, then saves.
        /// For example, legs departing on days 3 and 1 plus an activity starting on day 0 give a
        /// StartDate of day 0. A trip with no children ends up with both dates null.
        /// </summary>
        public void RecalculateDates()
        {
            DateTime? startDate = null;
            DateTime? endDate = null;

            List<TripLeg> legs = OrmTripLeg.GetAll(TripGUID);

            foreach (TripLeg leg in legs)
            {
                // While startDate is still null, the first leg's DepartureDate is taken even if it
                // is null, so the next leg can take over. After that, a null departure never
                // replaces a set value.
                if (startDate == null || (leg.DepartureDate != null && leg.DepartureDate < startDate))
                    startDate = leg.DepartureDate;
                if (endDate == null || (leg.ArrivalDate != null && leg.ArrivalDate > endDate))
                    endDate = leg.ArrivalDate;
            }

            List<TripActivity> activities = OrmTripActivity.GetAll(TripGUID);

            foreach (TripActivity activity in activities)
            {
                if (startDate == null || activity.StartDate < startDate)
                    startDate = activity.StartDate;
                if (endDate == null || activity.EndDate > endDate)
                    endDate = activity.EndDate;
            }

            List<TripAccommodation> accommodations = OrmTripAccommodation.GetAll(TripGUID);

            foreach (TripAccommodation accommodation in accommodations)
            {
                if (startDate == null || accommodation.StartDate < startDate)
                    startDate = accommodation.StartDate;
                if (endDate == null || accommodation.EndDate > endDate)
                    endDate = accommodation.EndDate;
            }

            List<TripVehicle> vehicles = OrmTripVehicle.GetAll(TripGUID);

            foreach (TripVehicle vehicle in vehicles)
            {
                if (startDate == null || vehicle.PickupDate < startDate)
                    startDate = vehicle.PickupDate;
                if (endDate == null || vehicle.DropOffDate > endDate)
                    endDate = vehicle.DropOffDate;
            }

            StartDate = startDate;
            EndDate = endDate;

            // Saving happens only after both dates are assigned, so the stored row gets the new
            // range in one write.
            OrmTrip.Save(this);
        }
    }
}

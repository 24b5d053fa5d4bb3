/*
 * Describes one accommodation stay in a trip: IDs and GUIDs, the LocationJSON, start and end
 * dates, optional check-in and check-out times, a status and audit fields.
 */
using System;

namespace com.welvelor.JSON
{
    public class TripAccommodationJSON
    {

        public int TripAccommodationID { get; set; }

        public string TripAccommodationGUID { get; set; }

        public int TripID { get; set; }

        public string TripGUID { get; set; }

        public int ItemID { get; set; }

        public LocationJSON Location { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public DateTime? CheckedInDate { get; set; }

        public DateTime? CheckedOutDate { get; set; }

        public string Status { get; set; }

        public int ModifiedBy { get; set; }

        public DateTime LastModified { get; set; }

        /// <summary>
        /// Nullable properties already default to null, so these assignments do not change the
        /// result; Location is not created here and stays null until assigned.
        /// </summary>
        public TripAccommodationJSON()
        {
            CheckedInDate = null;
            CheckedOutDate = null;
        }
    }
}

/*
 * Full record of one trip leg: leg and trip IDs and GUIDs, travel type, departure and arrival
 * dates and locations, status fields, check-in, delay, tax reason and audit fields.
 */
using System;

namespace com.welvelor.JSON
{
    public class TripLegJSON
    {


        public int TripLegID { get; set; }

        public string TripLegGUID { get; set; }

        public int TripID { get; set; }

        public string TripGUID { get; set; }

        public int TravelTypeID { get; set; }

        public DateTime DepartureDate { get; set; }

        public DateTime ArrivalDate { get; set; }

        public int DepartureLocationID { get; set; }

        public int ArrivalLocationID { get; set; }

        public bool RequiresArrivalVerification { get; set; }

        public string TripLegStatus { get; set; }

        public DateTime? LastCheckIn { get; set; }

        public bool Delayed { get; set; }

        public string ConfirmedStatus { get; set; }

        public int? TaxReasonID { get; set; }

        public int ModifiedBy { get; set; }

        public DateTime LastModified { get; set; }

        /// <summary>
        /// An array here, not a list as in TripLegSendJSON, and with no initializer, so it is null
        /// until assigned.
        /// </summary>
        public RestProperty[] Properties { get; set; }
    }
}

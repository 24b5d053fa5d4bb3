/*
 * Trip leg payload in the Send namespace, keyed by trip, leg and traveller GUID strings, with
 * dates, location IDs, status flags and free-form key/value properties.
 */
using System;
using System.Collections.Generic;

namespace com.welvelor.JSON.Send
{
    public class TripLegSendJSON
    {
        public string TripGUID { get; set; }

        public string TripLegGUID { get; set; }

        public string TravellerGUID { get; set; }

        public int TravelTypeID { get; set; }

        public DateTime DepartureDate { get; set; }

        public DateTime ArrivalDate { get; set; }

        public int DepartureLocationID { get; set; }
        
        public int ArrivalLocationID { get; set; }

        public bool RequiresArrivalVerification { get; set; }

        public string ConfirmedStatus { get; set; }

        /// <summary>
        /// LastCheckIn and TaxReasonID stay null when unset, while the plain DateTime fields
        /// default to DateTime.MinValue.
        /// </summary>
        public DateTime? LastCheckIn { get; set; }

        public bool Delayed { get; set; }

        public int? TaxReasonID { get; set; }

        public List<RestProperty> Properties { get; set; }

        /// <summary>
        /// Starts Properties as an empty list so entries can be added at once.
        /// </summary>
        public TripLegSendJSON()
        {

            Properties = new List<RestProperty>();
        }
    }
}

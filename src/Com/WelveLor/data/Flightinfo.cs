/*
 * Maps one flight's schedule and status to the FlightInfo table, keyed by a FlightInfoID that
 * callers must supply because it is not auto-incremented. Each departure and arrival has
 * scheduled, estimated and actual times, alongside terminals, gates, aircraft and distance.
 */
using SQLite;
using System;

namespace com.welvelor.data
{
    /// <summary>
    /// Reference data for a Flightinfo
    /// </summary>
    [Table("FlightInfo")]
    public class FlightInfo
    {
        [PrimaryKey, Column("FlightInfoID")]
        public int FlightInfoID { get; set; }
        public DateTime TravelDate { get; set; }
        public string AirlineCode { get; set; }
        public string FlightNumber { get; set; }
        public string DepartureAirport { get; set; }
        /// <summary>
        /// These dates are not nullable, so a time that is unknown stays DateTime.MinValue rather
        /// than null.
        /// </summary>
        public DateTime ScheduledDepartureDate { get; set; }
        public DateTime EstimatedDepartureDate { get; set; }
        public DateTime ActualDepartureDate { get; set; }
        public string ArrivalAirport { get; set; }
        public DateTime ScheduledArrivalDate { get; set; }
        public DateTime EstimatedArrivalDate { get; set; }
        public DateTime ActualArrivalDate { get; set; }
        public string DepartureTerminal { get; set; }
        public string ArrivalTerminal { get; set; }
        public string DepartureGate { get; set; }
        public string ArrivalGate { get; set; }
        public string FlightStatus { get; set; }
        public string ScheduledAircraftCode { get; set; }
        public string AircraftCode { get; set; }
        public string TailNumber { get; set; }
        public int Distance { get; set; }
        public DateTime LastUpdated { get; set; }
    }
}

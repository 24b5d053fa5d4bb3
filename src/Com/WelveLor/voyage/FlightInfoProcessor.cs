using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using com.welvelor;
using com.welvelor.data;
using Com.WelveLor;

namespace com.welvelor.voyage
{
    /// <summary>
    /// Looks up scheduled flights. All HTTP calls block on .Result.
    /// </summary>
    public class FlightInfoProcessor
    {
        /// <summary>
        /// Looks the flight up by the airline's IATA code and, when that finds nothing, by its ICAO
        /// code.
        /// </summary>
        public static List<FlightInfo> FetchFlightInfoAsync(DateTime date, string flightNumber, string iataCode, string icaoCode)
        {
            List<FlightInfo> flights = FetchFlightInfoAsync(date, flightNumber, iataCode);
            if (flights.Count == 0)
            {
                flights = FetchFlightInfoAsync(date, flightNumber, icaoCode);
            }
            return flights;
        }

        /// <summary>
        /// Synchronous despite its name. Returns the flights (one per segment) and stores each under
        /// its FlightInfoID with TravelDate set to the date's day and the service's UTC scheduled
        /// times turned into each airport's local time, as the screens read them (the other times
        /// stay UTC), so
        /// OrmFlightInfo.Get(date, flightNumber, airlineCode) and Get(id) find them later. On 401
        /// it authenticates once and retries; any other failure throws.
        /// </summary>
        public static List<FlightInfo> FetchFlightInfoAsync(DateTime date, string flightNumber, string airlineCode)
        {
            string path = "/v1.0/Data/Travel/Flight/Flights?Date=" + date.ToString("yyyy-MM-dd") + "&FlightNumber=" + Uri.EscapeDataString(flightNumber) + "&AirlineCode=" + airlineCode;
            List<FlightInfo> flights = JsonConvert.DeserializeObject<List<FlightInfo>>(ServiceCall.Read(HttpMethod.Get, path, null, "Cannot retrieve flight information"));
            foreach (FlightInfo flightInfo in flights)
            {
                flightInfo.TravelDate = date.Date;
                flightInfo.ScheduledDepartureDate = TimeZoneProcessor.UTCToLocalWindows(flightInfo.ScheduledDepartureDate, AirportTimeZone(flightInfo.DepartureAirport));
                flightInfo.ScheduledArrivalDate = TimeZoneProcessor.UTCToLocalWindows(flightInfo.ScheduledArrivalDate, AirportTimeZone(flightInfo.ArrivalAirport));
                OrmFlightInfo.Save(flightInfo);
            }
            return flights;
        }

        /// <summary>
        /// The airport's Windows time zone, fetching the airport when it is not stored yet.
        /// </summary>
        private static string AirportTimeZone(string code)
        {
            if (OrmAirport.Get(code) == null)
            {
                LocationProcessor.FetchAirportAsync(code);
            }
            return OrmLocation.Get(OrmAirport.Get(code).LocationID).TimeZone;
        }
    }
}

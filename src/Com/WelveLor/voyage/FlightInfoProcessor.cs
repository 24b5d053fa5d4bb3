using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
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
        /// Synchronous despite its name. Returns the flights (one per segment, UTC times) and stores
        /// each under its FlightInfoID with TravelDate set to the date's day, so
        /// OrmFlightInfo.Get(date, flightNumber, airlineCode) and Get(id) find them later. On 401
        /// it authenticates once and retries; any other failure throws.
        /// </summary>
        public static List<FlightInfo> FetchFlightInfoAsync(DateTime date, string flightNumber, string airlineCode)
        {
            string path = "/v1.0/Data/Travel/Flight/Flights?Date=" + date.ToString("yyyy-MM-dd") + "&FlightNumber=" + Uri.EscapeDataString(flightNumber) + "&AirlineCode=" + airlineCode;
            HttpResponseMessage response = Send(path, DataHolder.getInstance().Preferences.GetString("token", null));
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // A request message cannot be sent twice, so the retry builds a new one.
                response = Send(path, PreLoader.Authenticate());
            }
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Cannot retrieve flight information");
            }
            List<FlightInfo> flights = JsonConvert.DeserializeObject<List<FlightInfo>>(response.Content.ReadAsStringAsync().Result);
            foreach (FlightInfo flightInfo in flights)
            {
                flightInfo.TravelDate = date.Date;
                OrmFlightInfo.Save(flightInfo);
            }
            return flights;
        }

        private static HttpResponseMessage Send(string path, string token)
        {
            HttpClient httpClient = new HttpClient();
            httpClient.Timeout = new TimeSpan(0, 0, 20);
            string server = DataHolder.getInstance().Preferences.GetString("Server", null);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, "https://" + server + path);
            request.Headers.Add("Authorization", token);
            return httpClient.SendAsync(request).Result;
        }
    }
}

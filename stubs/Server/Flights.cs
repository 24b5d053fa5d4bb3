// Stand-in for the travel service prod-api.example: the flight lookup over the seeded schedules.
using System.Text.Json.Nodes;

namespace TravelService
{
    /// <summary>
    /// Answers the flight query from the seeded schedules, with UTC times worked out from each airport's
    /// Windows time zone.
    /// </summary>
    internal static class Flights
    {
        /// <summary>
        /// The airline's (IATA or ICAO code) flights with that number departing on that local date; the number
        /// may carry the airline's code in front ("BA304" or "304").
        /// </summary>
        public static List<object> Find(Store s, DateTime date, string number, string airline)
        {
            List<object> found = new List<object>();
            string[] a = s.S.Airlines.Find(x => Store.Same(x[0], airline) || Store.Same(x[1], airline));
            if (a == null)
            {
                return found;
            }
            string wanted = Digits(number, a);
            int weekday = date.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)date.DayOfWeek;
            for (int i = 0; i < s.S.Flights.Count; i++)
            {
                Flight f = s.S.Flights[i];
                if (f.Airline != a[0] || Digits(f.Number, a) != wanted || (f.Days != null && !f.Days.Contains(weekday)))
                {
                    continue;
                }
                JsonNode from = s.Location(s.Airports[f.From])["LocationDetails"], to = s.Location(s.Airports[f.To])["LocationDetails"];
                TimeZoneInfo zone = TimeZoneInfo.FindSystemTimeZoneById((string)from["TimeZone"]);
                DateTime departs = TimeZoneInfo.ConvertTimeToUtc(date.Add(TimeSpan.Parse(f.Departs)), zone);
                DateTime arrives = departs.AddMinutes(f.Minutes);
                found.Add(new
                {
                    FlightInfoID = (int)(date - new DateTime(2020, 1, 1)).TotalDays * 100 + i,
                    TravelDate = date, AirlineCode = a[0], FlightNumber = f.Number,
                    DepartureAirport = f.From, ScheduledDepartureDate = departs, EstimatedDepartureDate = departs,
                    ActualDepartureDate = DateTime.MinValue,
                    ArrivalAirport = f.To, ScheduledArrivalDate = arrives, EstimatedArrivalDate = arrives,
                    ActualArrivalDate = DateTime.MinValue,
                    DepartureTerminal = "", ArrivalTerminal = "", DepartureGate = "", ArrivalGate = "",
                    FlightStatus = "Scheduled", ScheduledAircraftCode = f.Aircraft, AircraftCode = f.Aircraft, TailNumber = "",
                    Distance = Kilometres(from, to), LastUpdated = DateTime.UtcNow,
                });
            }
            return found;
        }

        /// <summary>
        /// The flight number without the airline's code, spaces or leading zeros.
        /// </summary>
        private static string Digits(string number, string[] airline)
        {
            string n = (number ?? "").Replace(" ", "").ToUpperInvariant();
            foreach (string code in new[] { airline[1], airline[0] })
            {
                if (n.StartsWith(code, StringComparison.OrdinalIgnoreCase))
                {
                    n = n.Substring(code.Length);
                }
            }
            return n.TrimStart('0');
        }

        /// <summary>
        /// Great-circle distance between two locations, in whole kilometres.
        /// </summary>
        private static int Kilometres(JsonNode a, JsonNode b)
        {
            double R(JsonNode n, string k) => double.Parse((string)n[k], System.Globalization.CultureInfo.InvariantCulture) * Math.PI / 180;
            double dLat = R(b, "Latitude") - R(a, "Latitude"), dLon = R(b, "Longitude") - R(a, "Longitude");
            double h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(R(a, "Latitude")) * Math.Cos(R(b, "Latitude")) * Math.Pow(Math.Sin(dLon / 2), 2);
            return (int)Math.Round(2 * 6371 * Math.Asin(Math.Sqrt(h)));
        }
    }
}

/*
 * Carries one alert record as settable properties: identifiers, a headline with short and long
 * text, severity, link, time window and location fields.
 */
using System;

namespace com.welvelor.JSON
{
    public class AlertJSON
    {
        
        public int VMAlertID { get; set; }

        public string Source { get; set; }

        public string Headline { get; set; }

        public string ShortVersion { get; set; }

        public string LongVersion { get; set; }

        /// <summary>
        /// Nullable, so a missing severity stays null rather than reading as 0; the three dates
        /// below are nullable for the same reason.
        /// </summary>
        public int? Severity { get; set; }

        public string Link { get; set; }

        public DateTime? PeriodStart { get; set; }

        public DateTime? PeriodEnd { get; set; }

        public DateTime? AlertDateTime { get; set; }

        public string LocationType { get; set; }

        public string Country { get; set; }

        public string State { get; set; }

        public string City { get; set; }

        /// <summary>
        /// Latitude and Longitude are strings, not numbers, so parse them before any arithmetic.
        /// </summary>
        public string Latitude { get; set; }

        public string Longitude { get; set; }

    }
}

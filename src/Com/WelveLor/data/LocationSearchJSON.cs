/*
 * Carries one location search result as plain properties; the lookup screen's adapter holds lists
 * of it and reads LocationID from a tapped row.
 */
using System;

namespace com.welvelor.data
{
    public class LocationSearchJSON
    {
        public int LocationID { get; set; }
        public int DataLocationID { get; set; }
        public int LocationTypeID { get; set; }
        public String CustomerID { get; set; }
        public String Place { get; set; }
        public String City { get; set; }
        public String County { get; set; }
        public String State { get; set; }
        public String Country { get; set; }
        /// <summary>
        /// Coordinates are kept as strings, not numbers.
        /// </summary>
        public String Latitude { get; set; }
        public String Longitude { get; set; }
        public String TimeZone { get; set; }
        public String FullName { get; set; }
    }
}

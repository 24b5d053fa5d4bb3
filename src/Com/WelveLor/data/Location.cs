/*
 * Maps a place linked to a customer, with its address fields, text coordinates and time zone, to
 * the Location table, keyed by a LocationID that is not auto-incremented. SyncStatus records
 * whether the row is pending or synchronized.
 */
using SQLite;
using System;

namespace com.welvelor.data
{
    /// <summary>
    /// Reference data for a Location
    /// </summary>
    [Table("Location")]
    public class Location
    {
        public const string SYNC_STATUS_PENDING = "Pending";
        public const string SYNC_STATUS_SYNCHRONIZED = "Synchronized";

        /// <summary>
        /// Every id starts at -1 and SyncStatus at empty, which matches neither constant; each new
        /// instance gets a fresh random LocationGUID.
        /// </summary>
        public Location()
        {
            LocationID = -1;
            DataLocationID = -1;
            LocationTypeID = -1;
            CustomerID = -1;
            County = "";
            LocationGUID = System.Guid.NewGuid().ToString();
            SyncStatus = "";
        }

        [PrimaryKey, Column("LocationID")]
        public int LocationID { get; set; }
        public string LocationGUID { get; set; }
        public int DataLocationID { get; set; }
        public int LocationTypeID { get; set; }
        public int CustomerID { get; set; }
        public string Place { get; set; }
        public string City { get; set; }
        public string County { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string TimeZone { get; set; }
        public string SyncStatus { get; set; }
    }
}

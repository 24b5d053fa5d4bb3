/*
 * Describes one alert row in the Alerts table, keyed by a local auto-increment InternalAlertID
 * that is separate from AlertID. A new instance starts unread with key -1. ReadStatus moves
 * between the three string constants, and the location fields, latitude and longitude included,
 * are kept as text.
 */
using SQLite;
using System;

namespace com.welvelor.data
{
    /// <summary>
    /// Reference data for a Alert
    /// </summary>
    [Table("Alerts")]
    public class Alert
    {
        public const string READ_STATUS_CLEARED = "Cleared";
        public const string READ_STATUS_READ = "Read";
        public const string READ_STATUS_UNREAD = "UnRead";

        /// <summary>
        /// The -1 key marks an alert not yet stored; on insert sqlite-net skips auto-increment
        /// columns and assigns the new key.
        /// </summary>
        public Alert()
        {
            InternalAlertID = -1;
            ReadStatus = READ_STATUS_UNREAD;
        }

        [PrimaryKey, AutoIncrement, Column("InternalAlertID")]
        public int InternalAlertID { get; set; }
        public int AlertID { get; set; }
        public string Source { get; set; }
        public string Headline { get; set; }
        public string ShortVersion { get; set; }
        public string LongVersion { get; set; }
        public int? Severity { get; set; }
        public string Link { get; set; }
        public DateTime? PeriodStart { get; set; }
        public DateTime? PeriodEnd { get; set; }
        public DateTime? AlertDateTime { get; set; }
        public string LocationType { get; set; }
        public string Country { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string ReadStatus { get; set; }
    }
}

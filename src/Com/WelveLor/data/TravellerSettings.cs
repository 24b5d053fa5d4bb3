/*
 * Maps a traveller's tracking mode to a row keyed by TravellerGUID; a new instance defaults to
 * Passive tracking.
 */
using SQLite;

namespace com.welvelor.data
{
    [Table("TravellerSettings")]
    public class TravellerSettings
    {
        public TravellerSettings()
        {
            TravelTrackingType = "Passive";
        }

        [PrimaryKey, Column("TravellerGUID")]
        public string TravellerGUID { get; set; }

        public string TravelTrackingType { get; set; }
    }
}

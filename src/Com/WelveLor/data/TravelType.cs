/*
 * Maps the TravelType table, keyed by TravelTypeID, and defines four string constants for travel
 * type names.
 */
using SQLite;

namespace com.welvelor.data
{
    [Table("TravelType")]
    public class TravelType
    {
        [PrimaryKey, Column("TravelTypeID")]
        public int TravelTypeID { get; set; }
        public string TravelTypeName { get; set; }
        public string TravelTypeDescription { get; set; }

        public const string TRAVEL_TYPE_COMMERCIAL_FLIGHT = "Commercial Flight";
        public const string TRAVEL_TYPE_CHARTER_FLIGHT = "Charter Flight";
        public const string TRAVEL_TYPE_PRIVATE_JET = "Private Jet";
        public const string TRAVEL_TYPE_TRAIN = "Train";
    }
}

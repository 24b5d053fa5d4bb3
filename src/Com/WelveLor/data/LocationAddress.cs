/*
 * Maps a street address to the LocationAddress table, tied to a Location through LocationID and
 * keyed by a LocationAddressID that is not auto-incremented.
 */
using SQLite;

namespace com.welvelor.data
{
    /// <summary>
    /// Reference data for a Location
    /// </summary>
    [Table("LocationAddress")]
    public class LocationAddress
    {
        /// <summary>
        /// Ids start at -1 and every text field at empty, so an unset address part reads as empty
        /// rather than null.
        /// </summary>
        public LocationAddress()
        {
            LocationAddressID = -1;
            DataLocationAddressID = -1;
            LocationID = -1;
            StreetAddress1 = "";
            StreetAddress2 = "";
            City = "";
            PostCode = "";
            State = "";
            Country = "";
        }

        [PrimaryKey, Column("LocationAddressID")]
        public int LocationAddressID { get; set; }
        public int DataLocationAddressID { get; set; }
        public int LocationID { get; set; }
        public string StreetAddress1 { get; set; }
        public string StreetAddress2 { get; set; }
        public string City { get; set; }
        public string PostCode { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
    }
}

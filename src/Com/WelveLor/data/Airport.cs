using SQLite;

namespace com.welvelor.data
{
    /// <summary>
    /// Reference data for a Airport
    /// </summary>
    [Table("Airport")]
    public class Airport
    {
        /// <summary>
        /// There is no primary key; LocationID links the airport to a Location row.
        /// </summary>
        public string AirportCode { get; set; }
        public int LocationID { get; set; }
    }
}

using SQLite;

namespace com.welvelor.data
{
    /// <summary>
    /// Reference data for a Airline
    /// </summary>
    [Table("Airline")]
    public class Airline
    {
        public string IATACode { get; set; }
        public string ICAOCode { get; set; }
        /// <summary>
        /// The name is the key, so Save updates an airline stored under the same name.
        /// </summary>
        [PrimaryKey]
        public string Name { get; set; }
    }
}

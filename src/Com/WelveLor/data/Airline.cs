using SQLite;

namespace com.welvelor.data
{
    /// <summary>
    /// Reference data for a Airline
    /// </summary>
    [Table("Airline")]
    public class Airline
    {
        /// <summary>
        /// There is no primary key, so the same airline can be stored more than once.
        /// </summary>
        public string IATACode { get; set; }
        public string ICAOCode { get; set; }
        public string Name { get; set; }
    }
}

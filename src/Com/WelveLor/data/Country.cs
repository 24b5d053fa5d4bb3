/*
 * Maps a country to the Countries table, keyed by its three-letter ISO code; a new instance has
 * every field null until set.
 */
using SQLite;

namespace com.welvelor.data
{
    /// <summary>
    /// Reference data for a country
    /// </summary>
    [Table("Countries")]
    public class Country
    {
        public Country()
        {
            Name = null;
            ISOCode2 = null;
            ISOCode3 = null;
        }

        [PrimaryKey, Column("ISOCode3")]
        public string ISOCode3 { get; set; }
        public string ISOCode2 { get; set; }
        public string Name { get; set; }
    }
}

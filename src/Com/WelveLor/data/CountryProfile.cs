/*
 * Maps a dated country profile and its category-value entries to two tables with auto-increment
 * keys. Each CountryProfileData row points back through CountryProfileID to its CountryProfile, so
 * one profile can own many entries.
 */
using System;
using SQLite;

namespace com.welvelor.data
{
    /// <summary>
    /// Reference data for a country profile
    /// </summary>
    [Table("CountryProfile")]
    public class CountryProfile
    {
        public CountryProfile()
        {
            CountryProfileID = -1;
        }

        [PrimaryKey, AutoIncrement, Column("CountryProfileID")]
        public int CountryProfileID { get; set; }
        public string CountryCode { get; set; }
        public DateTime ProfileDate { get; set; }
    }

    /// <summary>
    /// Reference data for country profile data
    /// </summary>
    [Table("CountryProfileData")]
    public class CountryProfileData
    {
        public CountryProfileData()
        {
            CountryProfileDataID = -1;
        }

        [PrimaryKey, AutoIncrement, Column("CountryProfileDataID")]
        public int CountryProfileDataID { get; set; }
        /// <summary>
        /// Holds the key of the owning CountryProfile; nothing in these classes enforces the link.
        /// </summary>
        public int CountryProfileID { get; set; }
        public string Category { get; set; }
        public string Value { get; set; }
    }
}

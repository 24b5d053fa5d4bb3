/*
 * Stores one key and value pair for a trip leg, linked by TripLegGUID, with an auto-increment
 * integer primary key that SQLite assigns on insert.
 */
using SQLite;
using System;

namespace com.welvelor.data
{
	[Table("TripLegProperty")]
	public class TripLegProperty
	{
		[PrimaryKey, AutoIncrement, Column("TripLegPropertyID")]
        public int TripLegPropertyID { get; set; }
        public String TripLegGUID { get; set; }
        public String Key { get; set; }
        public String Value { get; set; }
    }
}

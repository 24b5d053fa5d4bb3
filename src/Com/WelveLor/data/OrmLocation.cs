/*
 * Maps three linked tables for typed locations: LocationType names a kind of location,
 * LocationTypeProperty defines a named property with a default for a type through LocationTypeID,
 * and LocationTypePropertyValue holds one location's value for a property through
 * LocationTypePropertyID and LocationID. Callers supply every key, since none is auto-incremented.
 */
using System;
using SQLite;

namespace com.welvelor.data
{
    /// <summary>
    /// Reference data for a location type
    /// </summary>
    [Table("LocationType")]
    public class LocationType
    {
        /// <summary>
        /// Type names are written as text, with a space in Train Station and Car Rental, so any
        /// string compared against them must match that spacing exactly.
        /// </summary>
        public const string LOCATION_TYPE_AIRPORT = "Airport";
        public const string LOCATION_TYPE_HOTEL = "Hotel";
        public const string LOCATION_TYPE_TRAIN_STATION = "Train Station";
        public const string LOCATION_TYPE_CAR_RENTAL = "Car Rental";

        [PrimaryKey, Column("LocationTypeID")]
        public int LocationTypeID { get; set; }
        public int DataLocationTypeID { get; set; }
        public int CustomerID { get; set; }
        public string LocationTypeName { get; set; }
        public string LocationTypeDescription { get; set; }
        public int ModifiedBy { get; set; }
        public DateTime LastModified { get; set; }
    }

    /// <summary>
    /// Reference data for a location type property
    /// </summary>
    [Table("LocationTypeProperty")]
    public class LocationTypeProperty
    {
        [PrimaryKey, Column("LocationTypePropertyID")]
        public int LocationTypePropertyID { get; set; }
        public int LocationTypeID { get; set; }
        public int DataLocationTypePropertyID { get; set; }
        public string PropertyName { get; set; }
        public string DefaultValue { get; set; }
        public int ModifiedBy { get; set; }
        public DateTime LastModified { get; set; }
    }

    /// <summary>
    /// Reference data for a location type property value
    /// </summary>
    [Table("LocationTypePropertyValue")]
    public class LocationTypePropertyValue
    {
        [PrimaryKey, Column("LocationTypePropertyValueID")]
        public int LocationTypePropertyValueID { get; set; }
        public int LocationTypePropertyID { get; set; }
        public int LocationID { get; set; }
        public string LocationPropertyVal { get; set; }
        /// <summary>
        /// ModifiedBy is text here but an int in the other two classes.
        /// </summary>
        public string ModifiedBy { get; set; }
        public DateTime LastModified { get; set; }
    }
}

/*
 * Defines one property of a location type, linked by LocationTypeID, with a name, a DefaultValue
 * and audit fields such as ModifiedBy and LastModified.
 */
using System;

namespace com.welvelor.JSON
{
    public class LocationTypePropertyJSON
    {
        public int LocationTypePropertyID { get; set; }

        public int LocationTypeID { get; set; }

        public int DataLocationTypePropertyID { get; set; }

        public string PropertyName { get; set; }

        public string DefaultValue { get; set; }

        public int ModifiedBy { get; set; }

        public DateTime LastModified { get; set; }
    }
}

/*
 * Stores one property value for one location, linking LocationTypePropertyID to LocationID.
 */
using System;

namespace com.welvelor.JSON
{
    public class LocationTypePropertyValueJSON
    {
        public int LocationTypePropertyValueID { get; set; }

        public int LocationTypePropertyID { get; set; }

        public int LocationID { get; set; }

        public string LocationPropertyVal { get; set; }

        /// <summary>
        /// Typed as string here, whereas LocationTypePropertyJSON uses int.
        /// </summary>
        public string ModifiedBy { get; set; }

        public DateTime LastModified { get; set; }
    }
}

/*
 * Describes a location type with its IDs, customer, name, description and audit fields, plus its
 * property definitions.
 */
using System;
using System.Collections.Generic;

namespace com.welvelor.JSON
{
    public class LocationTypeJSON
    {
        /// <summary>
        /// A public field rather than a property, and null until assigned.
        /// </summary>
        public List<LocationTypePropertyJSON> LocationTypeProperties;

        public int LocationTypeID { get; set; }

        public int DataLocationTypeID { get; set; }

        public int CustomerID { get; set; }

        public string LocationTypeName { get; set; }

        public string LocationTypeDescription { get; set; }

        public int ModifiedBy { get; set; }

        public DateTime LastModified { get; set; }
    }
}

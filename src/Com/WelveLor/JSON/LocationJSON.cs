/*
 * Aggregates one location: a details object plus lists of type property values, addresses, emails,
 * webs and phones.
 */
using System.Collections.Generic;

namespace com.welvelor.JSON
{
    public class LocationJSON
    {
   
     
        public LocationDetailsJSON LocationDetails { get; set; }

        public List<LocationTypePropertyValueJSON> LocationTypeDetails { get; set; }

        public List<LocationAddressJSON> Addresses { get; set; }

        public List<LocationEmailJSON> Emails { get; set; }

        public List<LocationWebJSON> Webs { get; set; }

        public List<LocationPhoneJSON> Phones { get; set; }

        /// <summary>
        /// Creates every member as an empty object or list, so a new instance has no null member
        /// until a caller assigns one.
        /// </summary>
        public LocationJSON()
        {
            LocationDetails = new LocationDetailsJSON();
            LocationTypeDetails = new List<LocationTypePropertyValueJSON>();
            Addresses = new List<LocationAddressJSON>();
            Emails = new List<LocationEmailJSON>();
            Webs = new List<LocationWebJSON>();
            Phones = new List<LocationPhoneJSON>();
        }
    }
}

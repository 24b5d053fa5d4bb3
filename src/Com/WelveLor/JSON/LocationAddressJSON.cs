namespace com.welvelor.JSON
{
    /// <summary>
    /// One postal address of a location, the wire twin of LocationAddress.
    /// </summary>
    public class LocationAddressJSON
    {
        public int LocationAddressID { get; set; }
        public int LocationID { get; set; }
        public string StreetAddress1 { get; set; }
        public string StreetAddress2 { get; set; }
        public string City { get; set; }
        public string PostCode { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
    }
}

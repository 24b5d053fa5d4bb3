namespace com.welvelor.JSON
{
    /// <summary>
    /// The main fields of a location, the wire twin of Location.
    /// </summary>
    public class LocationDetailsJSON
    {
        public int LocationID { get; set; }
        public string LocationGUID { get; set; }
        public int LocationTypeID { get; set; }
        public int CustomerID { get; set; }
        public string Place { get; set; }
        public string City { get; set; }
        public string County { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string TimeZone { get; set; }
    }
}

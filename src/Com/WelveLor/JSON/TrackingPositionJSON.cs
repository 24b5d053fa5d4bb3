using System;

namespace com.welvelor.JSON
{
    /// <summary>
    /// One position fix as the service takes it, the wire twin of TrackingPosition.
    /// </summary>
    public class TrackingPositionJSON
    {
        public string GUID { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public bool Emergency { get; set; }
        public double Speed { get; set; }
        public double Course { get; set; }
        public int BatteryLevel { get; set; }
        public DateTime TimeStamp { get; set; }
    }
}

/*
 * Records one check-in: device ID, an optional tracking position, a time stamp and a
 * user-activated flag.
 */
using System;

namespace com.welvelor.JSON
{
    public class CheckInJSON
    {
        public string DeviceID { get; set; }

        public TrackingPositionJSON TrackingPosition { get; set; }

        public DateTime TimeStamp { get; set; }

        public bool UserActivated { get; set; }

        public CheckInJSON()
        {
            TrackingPosition = null;
        }
    }
}

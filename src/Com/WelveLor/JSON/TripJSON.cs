/*
 * Summarises one trip: numeric and GUID identifiers, name, description, status, an Archived flag
 * and a SyncStatus string.
 */
namespace com.welvelor.JSON
{
    public class TripJSON
    {
        public int TripID { get; set; }

        public string TripGUID { get; set; }

        public string TripName { get; set; }

        public string TripDescription { get; set; }

        public string TripStatus { get; set; }

        public bool Archived { get; set; }

        public string SyncStatus { get; set; }
    }
}

/*
 * Identifies a traveller and their customer by both int ID and GUID string, with a reference and
 * name.
 */
namespace com.welvelor.JSON
{
    public class TravellerJSON
    {

        public int CustomerID { get; set; }

        public string CustomerGUID { get; set; }

        public int TravellerID { get; set; }

        public string TravellerGUID { get; set; }

        public string Reference { get; set; }

        public string Name { get; set; }

    }
}

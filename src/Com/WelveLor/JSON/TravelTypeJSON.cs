/*
 * Describes one travel type for a customer: ID, name and description.
 */
namespace com.welvelor.JSON
{
    public class TravelTypeJSON
    {
        public int TravelTypeID { get; set; }

        public int CustomerID { get; set; }

        public string TravelTypeName { get; set; }

        public string TravelTypeDescription { get; set; }
    }
}

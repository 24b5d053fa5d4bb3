/*
 * A string key/value pair, used for trip leg Properties entries.
 */
namespace com.welvelor.JSON
{
    public class RestProperty
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}

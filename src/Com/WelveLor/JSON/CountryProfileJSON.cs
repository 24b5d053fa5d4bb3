/*
 * Groups Category and Content text pairs under one country code; the constructor creates an empty
 * Data list, so callers can add entries without a null check.
 */
using System.Collections.Generic;

namespace com.welvelor.JSON
{
    public class CountryProfileJSON
    {

        public string CountryCode { get; set; }

        public List<CountryProfileJSONData> Data { get; set; }


        public CountryProfileJSON()
        {
            Data = new List<CountryProfileJSONData>();
        }
    }

    public class CountryProfileJSONData
    {
        public string Category { get; set; }

        public string Content { get; set; }

    }
}

using System;

namespace com.welvelor.JSON
{
    /// <summary>
    /// A document kept for the traveller, such as an insurance policy, with its validity.
    /// </summary>
    public class GenericDocumentJSON
    {
        public string DocumentGUID { get; set; }
        public string ItemGUID { get; set; }
        public string Type { get; set; }
        public string Title { get; set; }
        public string Details { get; set; }
        public string ID { get; set; }
        public string Owner { get; set; }
        public string Status { get; set; }
        public bool Disabled { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidTo { get; set; }
        public DateTime LastModified { get; set; }
    }
}

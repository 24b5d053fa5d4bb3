/*
 * Defines two sync-status string constants and a settable IsDirty flag.
 */
namespace com.welvelor.data
{
    public class Document
    {

        public const string SYNC_STATUS_SYNCED = "Synced";
        public const string SYNC_STATUS_PENDING = "Pending";
        public bool IsDirty { get; set; }
    }
}

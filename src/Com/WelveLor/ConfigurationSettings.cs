/*
 * Compile-time constants: two service-type labels, the application title, an API host and the
 * active service type, which is set to the managed label.
 */
namespace com.welvelor
{
	public class ConfigurationSettings
	{
		public const string SERVICE_TYPE_MANAGED = "Managed";
		public const string SERVICE_TYPE_SELF_SERVICE = "Self Service";

		public const string APPLICATION_TITLE = "Contoso Journeys";

        public const string API_URL = "prod-api.example";
		public const string SERVICE_TYPE = SERVICE_TYPE_MANAGED;
	}
}

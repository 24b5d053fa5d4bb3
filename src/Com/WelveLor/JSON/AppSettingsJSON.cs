/*
 * Holds per-customer app settings: feature on/off flags, most paired with a phone number string,
 * plus three wizard flags.
 */
namespace com.welvelor.JSON
{
    public class AppSettingsJSON
    {

        public int CustomerID { get; set; }

        public string CustomerGUID { get; set; }

        public bool AppEnabled { get; set; }

        public bool SOSEnabled { get; set; }

        public bool SOSCallEnabled { get; set; }

        public string SOSCallNumber { get; set; }

        public bool OperationsEnabled { get; set; }

        public string OperationsCallNumber { get; set; }

        public bool TranslationEnabled { get; set; }

        public string TranslationNumber { get; set; }

        /// <summary>
        /// The wizard flags are nullable bools, so null is distinct from false and callers must
        /// decide how to treat it.
        /// </summary>
        public bool? WizardEnabled { get; set; }

        public bool? WizardHomeCountryEnabled { get; set; }

        public bool? WizardInsuranceEnabled { get; set; }

    }
}

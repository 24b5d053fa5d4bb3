/*
 * Holds one customer's app configuration as a row of the AppSettings table, keyed by CustomerID.
 * It has switches for the app, check-in SMS, SOS call and SMS, operations, translation and the
 * wizard, each paired where needed with the number it dials or texts.
 */
using SQLite;

namespace com.welvelor.data
{
    /// <summary>
    /// Reference data for a appsettings
    /// </summary>
    [Table("AppSettings")]
    public class AppSettings
    {
        /// <summary>
        /// The key, so a customer's settings are one row that updates find.
        /// </summary>
        [PrimaryKey]
        public int CustomerID { get; set; }
        public string CustomerGUID { get; set; }
        public bool AppEnabled { get; set; }
        public bool CheckInSMSEnabled { get; set; }
        public string CheckInSMSNumber { get; set; }
        public bool SOSEnabled { get; set; }
        public bool SOSCallEnabled { get; set; }
        public string SOSCallNumber { get; set; }
        public bool SOSSMSEnabled { get; set; }
        public string SOSSMSNumber { get; set; }
        public bool OperationsEnabled { get; set; }
        public string OperationsCallNumber { get; set; }
        public bool TranslationEnabled { get; set; }
        public string TranslationNumber { get; set; }
        public bool WizardEnabled { get; set; }
        public bool WizardHomeCountryEnabled { get; set; }
        public bool WizardInsuranceEnabled { get; set; }

        /// <summary>
        /// Sets the SMS and wizard switches off explicitly; the other switches start false and
        /// every number and the GUID start null.
        /// </summary>
        public AppSettings()
        {
            CheckInSMSEnabled = false;
            SOSSMSEnabled = false;
            WizardEnabled = false;
            WizardHomeCountryEnabled = false;
            WizardInsuranceEnabled = false;
        }
    }
}

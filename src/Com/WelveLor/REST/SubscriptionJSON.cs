/*
 * Describes a subscription plan with its customer and user subscription GUIDs, a length, a type,
 * an optional ValidTo date and one bool flag per service.
 */
using System;

namespace com.welvelor.REST
{
    public class SubscriptionJSON
    {
        public string SubscriptionGUID { get; set; }

        public string SubscriptionName { get; set; }

        public int SubscriptionLength { get; set; }

        public string SubscriptionType { get; set; }
        
        /// <summary>
        /// Nullable, so null is distinct from any real date.
        /// </summary>
        public DateTime? ValidTo { get; set; }

        public string CustomerSubscriptionGUID { get; set; }

        public string UserSubscriptionGUID { get; set; }

        public bool ServiceVault { get; set; }

        public bool ServiceTravel { get; set; }

        public bool ServiceExpense { get; set; }

        public bool ServiceTax { get; set; }

        public bool ServiceImmigration { get; set; }

        public bool ServicePulse { get; set; }

        public bool ServiceClimate { get; set; }

        public bool ServiceSecurity { get; set; }

        /// <summary>
        /// These three flags have explicit false initializers, which match the bool default, so
        /// every service flag starts false.
        /// </summary>
        public bool ServiceTravelActiveTracking { get; set; } = false;

        public bool ServiceTravelPassiveTracking { get; set; } = false;

        public bool ServiceTravelEmailParsing { get; set; } = false;
    }
}

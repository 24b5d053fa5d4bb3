using System;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using com.welvelor.data;
using com.welvelor.voyage;
using com.welvelor.REST;
using Com.WelveLor;
using Com.WelveLor.REST.JSON;

namespace com.welvelor.Processor
{
    /// <summary>
    /// Keeps the traveller's subscription in the local store and signs new users up. All HTTP
    /// calls block on .Result.
    /// </summary>
    public class SubscriptionProcessor
    {
        /// <summary>
        /// Fetches the traveller's subscription, replaces the stored one with it and returns it. On
        /// 401 it authenticates once and retries; any other failure throws and keeps the stored
        /// subscription.
        /// </summary>
        public static Subscription SyncSubscription()
        {
            DataHolder holder = DataHolder.getInstance();
            string path = "/v1.0/Travellers/" + holder.Preferences.GetString("TravellerGUID", null) + "/Subscription";
            SubscriptionJSON json = JsonConvert.DeserializeObject<SubscriptionJSON>(ServiceCall.Read(HttpMethod.Get, path, null, "Cannot retrieve subscription"));
            Subscription subscription = new Subscription();
            subscription.SubscriptionGUID = json.SubscriptionGUID;
            subscription.SubscriptionName = json.SubscriptionName;
            subscription.SubscriptionLength = json.SubscriptionLength;
            subscription.SubscriptionType = json.SubscriptionType;
            subscription.ValidTo = json.ValidTo;
            subscription.CustomerSubscriptionGUID = json.CustomerSubscriptionGUID;
            subscription.UserSubscriptionGUID = json.UserSubscriptionGUID;
            subscription.ServiceVault = json.ServiceVault;
            subscription.ServiceTravel = json.ServiceTravel;
            subscription.ServiceExpense = json.ServiceExpense;
            subscription.ServiceTax = json.ServiceTax;
            subscription.ServiceImmigration = json.ServiceImmigration;
            subscription.ServicePulse = json.ServicePulse;
            subscription.ServiceClimate = json.ServiceClimate;
            subscription.ServiceSecurity = json.ServiceSecurity;
            subscription.ServiceTravelActiveTracking = json.ServiceTravelActiveTracking;
            subscription.ServiceTravelPassiveTracking = json.ServiceTravelPassiveTracking;
            subscription.ServiceTravelEmailParsing = json.ServiceTravelEmailParsing;
            OrmSubscription.Save(subscription);
            return subscription;
        }

        /// <summary>
        /// Signs a new user up, without a ticket. Returns "Success", "Exists" when the email is
        /// already taken (409), or "Failed" for any other outcome, a lost connection included.
        /// A device not yet registered has no Server preference, so the configured service is used.
        /// </summary>
        public static string SignUp(string firstName, string lastName, string emailAddress)
        {
            SignUpJSON json = new SignUpJSON();
            json.FirstName = firstName;
            json.LastName = lastName;
            json.EmailAddress = emailAddress;
            try
            {
                HttpResponseMessage response = ServiceCall.Send(HttpMethod.Post, "/v1.0/SignUp", JsonConvert.SerializeObject(json), null);
                if (response.IsSuccessStatusCode)
                {
                    return "Success";
                }
                return response.StatusCode == HttpStatusCode.Conflict ? "Exists" : "Failed";
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
                return "Failed";
            }
        }
    }
}

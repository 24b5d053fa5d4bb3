/*
 * Syncs app configuration and traveller profile data with the same server used for alerts.
 * FetchSettingsAsync pulls the app settings list, applies only its first entry, saves it through
 * OrmAppSettings and publishes it on the DataHolder singleton. The two upload methods POST a home
 * country or an insurance document for the traveller whose GUID is in preferences. Each call reads
 * the server host and token from the shared preferences. On a 401 it calls PreLoader.Authenticate
 * and retries once, and any other failure throws.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Android.Content;
using com.welvelor.JSON;
using Com.WelveLor;

namespace com.welvelor.voyage
{
    public class SettingsProcessor
    {
        public SettingsProcessor()
        {
        }

        /// <summary>
        /// Fetches the settings.
        /// </summary>
        public static void FetchSettingsAsync()
        {
            DataHolder holder = DataHolder.getInstance();
            com.welvelor.data.AppSettings settings = null;

			string server = holder.Preferences.GetString("Server", null);
			string token = holder.Preferences.GetString("token", null);

			// Returns silently without internet access, leaving both the stored settings and
			// holder.Settings as they were.
			Xamarin.Essentials.NetworkAccess accessType = Xamarin.Essentials.Connectivity.NetworkAccess;
			if (accessType != Xamarin.Essentials.NetworkAccess.Internet)
			{
				return;
			}


			string responsetext = "";

			HttpClient client = null;
			HttpResponseMessage response = null;
			HttpRequestMessage requestMsg;

            client = new HttpClient();
            // Settings use a 30 second timeout, longer than the 20 seconds used by the other timed
            // requests here.
            client.Timeout = new TimeSpan(0, 0, 30);

			string url = "https://" + server + "/v1.1/Settings/Apps/Voyage";
			requestMsg = new HttpRequestMessage(HttpMethod.Get, url);
			requestMsg.Headers.Add("Authorization", token);
			response = client.SendAsync(requestMsg).Result;

			if (response.IsSuccessStatusCode) 
			{
                responsetext = response.Content.ReadAsStringAsync().Result;
			}
			else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
			{
				// A sent HttpRequestMessage cannot be reused, so the client and request are
				// rebuilt with the new token for a single retry.
				token = PreLoader.Authenticate(); 

				client = new HttpClient();
				client.Timeout = new TimeSpan(0, 0, 30);

				url = "https://" + server + "/v1.1/Settings/Apps/Voyage";
				requestMsg = new HttpRequestMessage(HttpMethod.Get, url);
				requestMsg.Headers.Add("Authorization", token);
				response = client.SendAsync(requestMsg).Result;
                if (!response.IsSuccessStatusCode)
                { 
                    throw new Exception("Cannot retrieve travel types"); 
                }               
                responsetext = response.Content.ReadAsStringAsync().Result;
			}
			else
			{
				throw new Exception("Cannot retrieve app settings");
			}
 	 
			// The endpoint returns a list. A null or empty one ends the method without touching
			// the stored settings, and only element 0 is applied when several arrive.
			List<AppSettingsJSON> settingsList = JsonConvert.DeserializeObject<List<AppSettingsJSON>>(responsetext);

			if ((settingsList == null) || (settingsList.Count == 0)) { return; }

			AppSettingsJSON newSettings = settingsList[0];

            try
            {
                settings = new com.welvelor.data.AppSettings();
                settings.AppEnabled = newSettings.AppEnabled;
                settings.CustomerGUID = newSettings.CustomerGUID;
                settings.CustomerID = newSettings.CustomerID;
                settings.OperationsCallNumber = newSettings.OperationsCallNumber;
                settings.OperationsEnabled = newSettings.OperationsEnabled;
                settings.SOSCallEnabled = newSettings.SOSCallEnabled;
                settings.SOSCallNumber = newSettings.SOSCallNumber;
                settings.SOSEnabled = newSettings.SOSEnabled;
                settings.TranslationEnabled = newSettings.TranslationEnabled;
                settings.TranslationNumber = newSettings.TranslationNumber;

                // The wizard flags are nullable in the JSON, and a missing value leaves whatever a
                // new AppSettings holds in place.
                if (newSettings.WizardEnabled.HasValue)
                {
                    settings.WizardEnabled = newSettings.WizardEnabled.Value;
                }

                if (newSettings.WizardHomeCountryEnabled.HasValue)
                {
                    settings.WizardHomeCountryEnabled = newSettings.WizardHomeCountryEnabled.Value;
                }

                if (newSettings.WizardInsuranceEnabled.HasValue)
                {
                    settings.WizardInsuranceEnabled = newSettings.WizardInsuranceEnabled.Value;
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            try
            {
                // Save runs before the assignment, so if it throws, holder.Settings keeps the
                // previous settings and the error is only logged.
                data.OrmAppSettings.Save(settings);
                holder.Settings = settings;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
	
        }

        /// <summary>
        /// Posts the country's ISOCode3 value as a HomeCountryJSON body to the traveller's
        /// HomeCountries collection. A null country throws NullReferenceException before any
        /// request is made.
        /// </summary>
        public static void SyncUploadHomeCountry(com.welvelor.data.Country country)
        {

            HttpClient client = null;
            string result;
            HttpRequestMessage requestMsg = null;
            HttpResponseMessage response = null;

            DataHolder holder = DataHolder.getInstance();
            string server = holder.Preferences.GetString("Server", null);
            string travellerid = holder.Preferences.GetString("TravellerGUID", null);
            string token = holder.Preferences.GetString("token", null);

            HomeCountryJSON json = new HomeCountryJSON();
            json.CountryCode = country.ISOCode3;

            // A null TravellerGUID concatenates as an empty string, giving an empty path segment
            // between Travellers and HomeCountries.
            string url = "https://" + server + "/v1.0/Travellers/" + travellerid + "/HomeCountries";
            string data = JsonConvert.SerializeObject(json);

            client = new HttpClient();
            client.Timeout = new TimeSpan(0, 0, 20);
            // The Accept header is set on the client, so the client rebuilt for the retry has to
            // add it again.
            client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            requestMsg = new HttpRequestMessage(HttpMethod.Post, url);
            requestMsg.Headers.Add("Authorization", token);
            requestMsg.Content = new StringContent(data, System.Text.Encoding.UTF8, "application/json");

            response = client.SendAsync(requestMsg).Result;
            result = response.Content.ReadAsStringAsync().Result;
            // OK, Created and Found all count as success, and the method returns.
            if ((response.StatusCode == System.Net.HttpStatusCode.OK) || (response.StatusCode == System.Net.HttpStatusCode.Created) || (response.StatusCode == System.Net.HttpStatusCode.Found))
            {
                result = response.Content.ReadAsStringAsync().Result;
                return;
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                // After re-authentication the same JSON string is posted to the same URL. Any
                // non-success status on that retry throws.
                token = PreLoader.Authenticate();

                client = new HttpClient();
                client.Timeout = new TimeSpan(0, 0, 20);
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                requestMsg = new HttpRequestMessage(HttpMethod.Post, url);
                requestMsg.Headers.Add("Authorization", token);
                requestMsg.Content = new StringContent(data, System.Text.Encoding.UTF8, "application/json");

                response = client.SendAsync(requestMsg).Result;
                result = response.Content.ReadAsStringAsync().Result;
                if ((response.StatusCode != System.Net.HttpStatusCode.OK) && (response.StatusCode != System.Net.HttpStatusCode.Created) && (response.StatusCode != System.Net.HttpStatusCode.Found))
                { throw new Exception("Cannot add home country"); }
                result = response.Content.ReadAsStringAsync().Result;
                return;
            }
            else
            {
                throw new Exception("Cannot add home country");
            }

        }

        /// <summary>
        /// Creates a pending insurance document for the traveller, with the provider in Details and
        /// the policy number in ID.
        /// </summary>
        public static void SyncInsurance(string InsuranceProvider, string InsurancePolicy)
        {

            HttpClient client = null;
            string result;
            HttpRequestMessage requestMsg = null;
            HttpResponseMessage response = null;

            DataHolder holder = DataHolder.getInstance();
            string server = holder.Preferences.GetString("Server", null);
            string travellerid = holder.Preferences.GetString("TravellerGUID", null);
            string token = holder.Preferences.GetString("token", null);

            GenericDocumentJSON json = new GenericDocumentJSON();
            json.Disabled = false;
            // A fresh GUID on each call makes each call create a separate document whose URL ends
            // with that GUID. The retry reuses it, so both attempts address the same document.
            json.DocumentGUID = System.Guid.NewGuid().ToString();
            json.ItemGUID = travellerid;
            json.LastModified = System.DateTime.UtcNow;
            json.Status = "Pending";
            json.Type = "Insurance";
            json.Title = "Insurance";
            json.Details = InsuranceProvider;
            json.ID = InsurancePolicy;
            // ValidFrom and ValidTo are both set to today's UTC date at midnight.
            json.ValidFrom = System.DateTime.UtcNow.Date;
            json.ValidTo = System.DateTime.UtcNow.Date;
            json.Owner = "";

            string url = "https://" + server + "/v1.0/Travellers/" + travellerid + "/GenericDocument/" + json.DocumentGUID;
            string data = JsonConvert.SerializeObject(json);

            // No timeout is set on this client, so HttpClient's default of 100 seconds applies.
            client = new HttpClient();
            client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            requestMsg = new HttpRequestMessage(HttpMethod.Post, url);
            requestMsg.Headers.Add("Authorization", token);
            requestMsg.Content = new StringContent(data, System.Text.Encoding.UTF8, "application/json");

            response = client.SendAsync(requestMsg).Result;
            result = response.Content.ReadAsStringAsync().Result;
            if ((response.StatusCode == System.Net.HttpStatusCode.OK) || (response.StatusCode == System.Net.HttpStatusCode.Created) || (response.StatusCode == System.Net.HttpStatusCode.Found))
            {
                result = response.Content.ReadAsStringAsync().Result;
                return;
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                // On a 401 the request is rebuilt with the same body and document URL and sent
                // once more, and a second failure throws.
                token = PreLoader.Authenticate();

                client = new HttpClient();
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                requestMsg = new HttpRequestMessage(HttpMethod.Post, url);
                requestMsg.Headers.Add("Authorization", holder.Token);
                requestMsg.Content = new StringContent(data, System.Text.Encoding.UTF8, "application/json");

                response = client.SendAsync(requestMsg).Result;
                result = response.Content.ReadAsStringAsync().Result;
                if ((response.StatusCode != System.Net.HttpStatusCode.OK) && (response.StatusCode != System.Net.HttpStatusCode.Created) && (response.StatusCode != System.Net.HttpStatusCode.Found))
                { throw new Exception("Cannot add generic insurance"); }
                result = response.Content.ReadAsStringAsync().Result;
                return;
            }
            else
            {
                throw new Exception("Cannot add insurance");
            }

        }
    }
}

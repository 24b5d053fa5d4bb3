/*
 * Pulls alerts from the server's Alerts API and stores new ones in the local alert table. Both
 * fetch paths read the server host and token from the shared DataHolder preferences and send a GET
 * with the token as the Authorization header. On a 401 they call PreLoader.Authenticate and retry
 * exactly once before throwing. Each parsed AlertJSON goes to ProcessAlertJSON, which inserts it
 * only when no alert with that ID is stored. The country path writes LastAlertSync after a full
 * pass, and FetchRecentCountryAlertsAsync reads it on its next call to narrow the date window.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Timers;
using Android.Content;
using com.welvelor.data;
using com.welvelor.JSON;
using Com.WelveLor;
using Newtonsoft.Json;

namespace com.welvelor.voyage
{
    public class AlertProcessor
    {
        public AlertProcessor()
        {
        }

        /// <summary>
        /// Fetches the active alerts.
        /// </summary>
        public static void FetchActiveAlertsAsync()
        {
            string responsetext = "";

            // Server host and token are read from the preferences held by the DataHolder
            // singleton, the same store the country path writes LastAlertSync into.
            DataHolder holder = DataHolder.getInstance();

            HttpClient client = null;
            HttpResponseMessage response = null;
            HttpRequestMessage requestMsg;

			string server = holder.Preferences.GetString("Server", null);
			string travellerid = holder.Preferences.GetString("TravellerGUID", null);
			string customerid = holder.Preferences.GetString("CustomerGUID", null);
			string token = holder.Preferences.GetString("token", null);

			// Without full internet access the method returns silently, so nothing is fetched and
			// nothing is thrown.
			Xamarin.Essentials.NetworkAccess accessType = Xamarin.Essentials.Connectivity.NetworkAccess;
			if (accessType != Xamarin.Essentials.NetworkAccess.Internet)
			{
				return;
			}

			// The window runs from yesterday to tomorrow by UTC date: for UTC day D the query
			// sends StartDate D-1 and EndDate D+1, both as yyyy-MM-dd.
			DateTime EndDate = System.DateTime.UtcNow.Date;
			EndDate = EndDate.AddDays(+1);
			DateTime StartDate = System.DateTime.UtcNow.Date;
			StartDate = StartDate.AddDays(-1);

			client = new HttpClient();
			// With a 20 second timeout, a slower reply makes the .Result below throw instead of
			// returning a response.
			client.Timeout = new TimeSpan(0, 0, 20);

			string url = "https://" + server + "/v1.1/Alerts/AlertsActive?StartDate=" + StartDate.ToString("yyyy-MM-dd") + "&EndDate=" + EndDate.ToString("yyyy-MM-dd");
            requestMsg = new HttpRequestMessage(HttpMethod.Get, url);
            requestMsg.Headers.Add("Authorization", token);
            // The call blocks the calling thread on .Result, and the token is sent as the raw
            // Authorization value with no scheme prefix.
            response = client.SendAsync(requestMsg).Result;

            if (response.IsSuccessStatusCode) 
            {
                responsetext = response.Content.ReadAsStringAsync().Result;
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                // A 401 is treated as an expired token, so Authenticate supplies a fresh one. The
                // client and request are rebuilt because a sent HttpRequestMessage cannot be sent
                // again.
                token = PreLoader.Authenticate();

                client = new HttpClient();
                client.Timeout = new TimeSpan(0, 0, 20);

                url = "https://" + server + "/v1.1/Alerts/AlertsActive?StartDate=" + StartDate.ToString("yyyy-MM-dd") + "&EndDate=" + EndDate.ToString("yyyy-MM-dd");
                requestMsg = new HttpRequestMessage(HttpMethod.Get, url);
                requestMsg.Headers.Add("Authorization", token);
                response = client.SendAsync(requestMsg).Result;

                // Only one retry is made, and a second failure of any status throws.
                if (!response.IsSuccessStatusCode) { throw new Exception("Cannot retrieve alerts"); }
                responsetext = response.Content.ReadAsStringAsync().Result;
            }
            else
            {
                throw new Exception("Cannot retrieve alerts");
            }
			
			List<AlertJSON> alerts = JsonConvert.DeserializeObject<List<AlertJSON>>(responsetext);
			// Each alert is processed in its own try block, so a bad record is logged and skipped
			// while the rest are still stored.
			foreach (AlertJSON json in alerts)
			{
				try
				{					
					ProcessAlertJSON(json);
				}
				catch(Exception ex)
				{
					Console.WriteLine(ex.Message);
				}
			}
			
        }

        /// <summary>
        /// Fetches the recent alerts from country.
        /// </summary>
        /// <param name="country">Country.</param>
        public static void FetchRecentCountryAlertsAsync(Country country)
        {

            DateTime StartDate;
            DateTime EndDate;

            // Get the date of the most recent alert sync

			DataHolder holder = DataHolder.getInstance();
			string lastSync = holder.Preferences.GetString("LastAlertSync", null);

            // The window starts at the stored time of the last sync, or five days back without one.
            if (lastSync != null)
            {
                // The stored value is written by the private overload in this exact format, so
                // ParseExact matches it; a value in any other format throws FormatException.
                EndDate = DateTime.ParseExact(lastSync, "yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            }
            else
            {
                EndDate = System.DateTime.UtcNow.Date.AddDays(-5);
            }

            // The later bound is tomorrow's UTC date. The older date is passed in the first
            // DateTime position, which the private overload sends as the StartDate query value.
            StartDate = System.DateTime.UtcNow.Date.AddDays(1);
            FetchCountryAlertsAsync(country, EndDate, StartDate);

        }

        /// <summary>
        /// Fetches the alerts from country.
        /// </summary>
        /// <param name="country">Country.</param>
        public static void FetchCountryAlertsAsync(Country country)
        {

            DateTime StartDate;
            StartDate = System.DateTime.UtcNow.Date.AddDays(1);
            // Covers the last thirty days through tomorrow by UTC date and ignores LastAlertSync,
            // though a successful pass still updates it.
            DateTime EndDate = System.DateTime.UtcNow.Date.AddDays(-30);

            // Only ExecutionEngineException is caught here, so network, auth and parse failures
            // from the overload reach the caller.
            try
            {
                FetchCountryAlertsAsync(country, EndDate, StartDate);
            } catch (ExecutionEngineException ex)
            {
                System.Console.WriteLine(ex.Message);
            }

        }

        /// <summary>
        /// Shared worker for both country fetches. It returns silently for a null country and
        /// otherwise throws on any request failure.
        /// </summary>
        private static void FetchCountryAlertsAsync(Country country, DateTime StartDate, DateTime EndDate)
        {
            string responsetext = "";

            DataHolder holder = DataHolder.getInstance();
            HttpClient client = null;
            HttpResponseMessage response = null;
            HttpRequestMessage requestMsg;

            // The sync time is taken before the request and truncated to the minute, so 14:37:52
            // becomes 14:37:00. The next recent fetch therefore starts from a moment before this
            // request was sent.
            System.DateTime current = System.DateTime.UtcNow;
            System.DateTime TimeNow = new DateTime(current.Year, current.Month, current.Day, current.Hour, current.Minute, 0);

            if (country == null)
            {
                return;
            }

            string server = holder.Preferences.GetString("Server", null);
            string travellerid = holder.Preferences.GetString("TravellerGUID", null);
            string customerid = holder.Preferences.GetString("CustomerGUID", null);
            string token = holder.Preferences.GetString("token", null);

            client = new HttpClient();
            client.Timeout = new TimeSpan(0, 0, 20);

            // Dates carry seconds and no zone suffix and use the invariant culture, so separators
            // do not vary with the device locale.
            string url = "https://" + server + "/v1.1/Alerts/AlertsByCountry?CountryCode=" + country.ISOCode3 + "&StartDate=" + StartDate.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "&EndDate=" + EndDate.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            requestMsg = new HttpRequestMessage(HttpMethod.Get, url);
            requestMsg.Headers.Add("Authorization", token);
            response = client.SendAsync(requestMsg).Result;

            if (response.IsSuccessStatusCode) 
            {
                responsetext = response.Content.ReadAsStringAsync().Result;
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                token = PreLoader.Authenticate();

                client = new HttpClient();
                url = "https://" + server + "/v1.1/Alerts/AlertsByCountry?CountryCode=" + country.ISOCode3 + "&StartDate=" + StartDate.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "&EndDate=" + EndDate.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
                requestMsg = new HttpRequestMessage(HttpMethod.Get, url);
                requestMsg.Headers.Add("Authorization", token);
                response = client.SendAsync(requestMsg).Result;

                if (!response.IsSuccessStatusCode) { throw new Exception("Cannot retrieve alerts"); }
                responsetext = response.Content.ReadAsStringAsync().Result;
            }
            else
            {
                throw new Exception("Cannot retrieve alerts");
            }
   

            // Unlike the active-alert path, an exception from any one alert aborts the loop, and
            // LastAlertSync below is then not written for that pass.
            List<AlertJSON> alerts = JsonConvert.DeserializeObject<List<AlertJSON>>(responsetext);
            foreach (AlertJSON json in alerts)
            {
                ProcessAlertJSON(json);
            }

            // LastAlertSync is written only after every alert has been processed, and Commit
            // writes the preference synchronously.
            ISharedPreferencesEditor editor = holder.Preferences.Edit();
            editor.PutString("LastAlertSync", TimeNow.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture));
            editor.Commit();

        }

        /// <summary>
        /// Process Alert json and save to database
        /// </summary>
        /// <param name="jsonAlert">JSON Alert.</param>
		private static void ProcessAlertJSON(AlertJSON jsonAlert)
		{

            // Convert to Alert Object

            data.Alert alert = new com.welvelor.data.Alert();

 			DataHolder holder = DataHolder.getInstance();

			alert.AlertDateTime = System.Convert.ToDateTime(jsonAlert.AlertDateTime);
			alert.AlertID = jsonAlert.VMAlertID;
			alert.City = jsonAlert.City;
			alert.Country = jsonAlert.Country;
			alert.Headline = jsonAlert.Headline;
			alert.Latitude = jsonAlert.Latitude;
			alert.Link = jsonAlert.Link;
			alert.LocationType = jsonAlert.LocationType;
			alert.Longitude = jsonAlert.Longitude;
			alert.LongVersion = jsonAlert.LongVersion;
			alert.PeriodEnd = jsonAlert.PeriodEnd;
			alert.PeriodStart = jsonAlert.PeriodStart;
			alert.Severity = jsonAlert.Severity;
			alert.ShortVersion = jsonAlert.ShortVersion;
			alert.Source = jsonAlert.Source;
			alert.State = jsonAlert.State;

            // Check if exists and if not save

            com.welvelor.data.Alert oldAlert = com.welvelor.data.OrmAlert.Get(alert.AlertID);
            // An alert whose AlertID is already stored is left unchanged, so a later server-side
            // change to that alert does not replace the local copy.
            if (oldAlert == null)
            {
                com.welvelor.data.OrmAlert.Save(alert);
            }

		}

	}
}

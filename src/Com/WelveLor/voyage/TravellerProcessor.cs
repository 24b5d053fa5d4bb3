using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using com.welvelor.data;
using com.welvelor.JSON;
using Com.WelveLor;

namespace com.welvelor.voyage
{
    /// <summary>
    /// Downloads the traveller's own settings. All HTTP calls block on .Result.
    /// </summary>
    public class TravellerProcessor
    {
        /// <summary>
        /// Synchronous despite its name. Stores the first settings entry and makes it the one in
        /// use; an empty list keeps the stored settings. On 401 it authenticates once and retries;
        /// any other failure throws.
        /// </summary>
        public static void FetchTravellerSettingsAsync()
        {
            DataHolder holder = DataHolder.getInstance();
            string path = "/v1.0/Travellers/" + holder.Preferences.GetString("TravellerGUID", null) + "/Settings";
            HttpResponseMessage response = Send(path, holder.Preferences.GetString("token", null));
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // A request message cannot be sent twice, so the retry builds a new one.
                response = Send(path, PreLoader.Authenticate());
            }
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Cannot retrieve traveller settings");
            }
            List<TravellerSettingsJSON> list = JsonConvert.DeserializeObject<List<TravellerSettingsJSON>>(response.Content.ReadAsStringAsync().Result);
            if (list == null || list.Count == 0)
            {
                return;
            }
            TravellerSettings settings = new TravellerSettings();
            settings.TravellerGUID = list[0].TravellerGUID;
            settings.TravelTrackingType = list[0].TravelTrackingType;
            OrmTravellerSettings.Save(settings);
            holder.TravellerSettings = settings;
        }

        private static HttpResponseMessage Send(string path, string token)
        {
            HttpClient httpClient = new HttpClient();
            httpClient.Timeout = new TimeSpan(0, 0, 20);
            string server = DataHolder.getInstance().Preferences.GetString("Server", null);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, "https://" + server + path);
            request.Headers.Add("Authorization", token);
            return httpClient.SendAsync(request).Result;
        }
    }
}

using System;
using System.Collections.Generic;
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
            List<TravellerSettingsJSON> list = JsonConvert.DeserializeObject<List<TravellerSettingsJSON>>(ServiceCall.Read(HttpMethod.Get, path, null, "Cannot retrieve traveller settings"));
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
    }
}

using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;
using com.welvelor.data.Tax.Rule.CountryRule;
using com.welvelor.JSON;
using Com.WelveLor;
using Selmerix.WelveLor;

namespace com.welvelor.voyage
{
    /// <summary>
    /// Downloads the states of every country. All HTTP calls block on .Result.
    /// </summary>
    public class GeographyProcessor
    {
        /// <summary>
        /// Synchronous despite its name. OrmCountryState.Save only inserts, so each country's
        /// stored states are deleted once before its first state is saved again. On 401 it
        /// authenticates once and retries; any other failure throws before anything is deleted.
        /// </summary>
        public static void FetchCountryStateAsync()
        {
            string path = "/v1.0/Data/Geography/States";
            HttpResponseMessage response = Send(path, DataHolder.getInstance().Preferences.GetString("token", null));
            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // A request message cannot be sent twice, so the retry builds a new one.
                response = Send(path, PreLoader.Authenticate());
            }
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Cannot retrieve states");
            }
            HashSet<string> cleared = new HashSet<string>();
            foreach (CountryStateJSON json in JsonConvert.DeserializeObject<List<CountryStateJSON>>(response.Content.ReadAsStringAsync().Result))
            {
                if (cleared.Add(json.CountryCode))
                {
                    OrmCountryState.Delete(json.CountryCode);
                }
                CountryState state = new CountryState();
                state.CountryCode = json.CountryCode;
                state.StateCode = json.StateCode;
                state.StateName = json.State;
                OrmCountryState.Save(state);
            }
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

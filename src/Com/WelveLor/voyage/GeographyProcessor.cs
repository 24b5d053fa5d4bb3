using System;
using System.Collections.Generic;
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
            HashSet<string> cleared = new HashSet<string>();
            foreach (CountryStateJSON json in JsonConvert.DeserializeObject<List<CountryStateJSON>>(ServiceCall.Read(HttpMethod.Get, path, null, "Cannot retrieve states")))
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
    }
}

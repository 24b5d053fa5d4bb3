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
    /// Downloads the travel types. All HTTP calls block on .Result.
    /// </summary>
    public class TravelTypeProcessor
    {
        /// <summary>
        /// Synchronous despite its name. Stores every travel type, then reloads the in-memory
        /// dictionary and the Commercial Flight type from the store, as PreLoad does. On 401 it
        /// authenticates once and retries; any other failure throws.
        /// </summary>
        public static void FetchTravelTypesAsync()
        {
            DataHolder holder = DataHolder.getInstance();
            string path = "/v1.0/Data/Travel/TravelTypes";
            foreach (TravelTypeJSON json in JsonConvert.DeserializeObject<List<TravelTypeJSON>>(ServiceCall.Read(HttpMethod.Get, path, null, "Cannot retrieve travel types")))
            {
                TravelType travelType = new TravelType();
                travelType.TravelTypeID = json.TravelTypeID;
                travelType.TravelTypeName = json.TravelTypeName;
                travelType.TravelTypeDescription = json.TravelTypeDescription;
                OrmTravelType.Save(travelType);
            }
            holder.TravelTypeDictionary = OrmTravelType.GetAll();
            holder.TravelTypeCommercialFlight = OrmTravelType.Get(TravelType.TRAVEL_TYPE_COMMERCIAL_FLIGHT);
        }
    }
}

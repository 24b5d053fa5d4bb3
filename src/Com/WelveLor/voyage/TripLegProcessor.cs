/*
 * Moves trip legs between the local store and the trip server over HTTPS and keeps the two in
 * step. Uploads post each pending leg with its key/value properties and mark it Synced or Pending
 * by outcome. Downloads rebuild legs from the server, convert their UTC times to location-local
 * times, widen the owning trip's date range and drop synced legs the server no longer returns.
 * Deletes and actions call the server first and change local data only when that call does not
 * throw. Each request reads the server and token from the DataHolder preferences and, on a 401, is
 * rebuilt and sent once more with the token PreLoader.Authenticate returns.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Com.WelveLor;
using com.welvelor.JSON;
using com.welvelor.data;
using com.welvelor.JSON.Send;

namespace com.welvelor.voyage
{
    public class TripLegProcessor
    {
        /// <summary>
        /// Runs the upload pass on a thread-pool thread. Because the method is async void, callers
        /// cannot await it or learn when it ends, and SyncUploadTripLegs only logs failures.
        /// </summary>
        public static async void SynchronizeData()
        {
            await Task.Run(() =>
            {
                SyncUploadTripLegs();
            });
        }

        /// <summary>
        /// Swallows any exception after printing its message, such as one from reading the pending
        /// list, so the upload pass never throws to its caller.
        /// </summary>
        public static void SyncUploadTripLegs()
        {
            try
            {
                InternalSyncUploadTripLegs();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private static void InternalSyncUploadTripLegs()
        {
            var dh = DataHolder.getInstance();
            string token = dh.Preferences.GetString("token", null);
            // With no stored token, authentication runs first. Its return value is discarded, and
            // each upload below reads the token from preferences again.
            if (token == null)
            {
                PreLoader.Authenticate();
            }
            var tripLegPendingList = OrmTripLeg.GetPending();
            // Each pending leg is handled on its own. One failed upload marks that leg Pending
            // again and the loop goes on to the next leg.
            foreach (var tripLeg in tripLegPendingList)
            {
                try
                {
                    // The leg's stored properties travel in the same request, so they are read
                    // fresh for each leg.
                    var propertyList = OrmTripLegProperty.GetAll(tripLeg.TripLegGUID);
                    SyncUploadTripLeg(tripLeg, propertyList);
                    tripLeg.SyncStatus = "Synced";
                    OrmTripLeg.Save(tripLeg);
                }
                catch (Exception ex)
                {
                    // Resetting the status to Pending keeps the leg out of the Synced state after
                    // any failure, including a timed-out request.
                    tripLeg.SyncStatus = "Pending";
                    OrmTripLeg.Save(tripLeg);
                    Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Posts one leg as JSON to its trip's TripLegs collection and returns normally only on a
        /// success status. Any other outcome throws, and the caller turns that into a Pending
        /// status. Dates go out in their UTC form, not the local times FetchTripLegsAsync derives.
        /// </summary>
        private static void SyncUploadTripLeg(TripLeg tripLeg, List<TripLegProperty> propertyList)
        {
            HttpClient Client = null;

            String Response;
            HttpRequestMessage request = null;
            HttpResponseMessage response = null;
            var dh = DataHolder.getInstance();
            string server = dh.Preferences.GetString("Server", null);
            string TravellerGUID = dh.Preferences.GetString("TravellerGUID", null);
            string CustomerGUID = dh.Preferences.GetString("CustomerGUID", null);
            string token = dh.Preferences.GetString("token", null);
            var uploadObject = new TripLegSendJSON();
            uploadObject.ArrivalDate = tripLeg.ArrivalDateUTC;
            uploadObject.ArrivalLocationID = tripLeg.ArrivalLocationID;
            uploadObject.ConfirmedStatus = tripLeg.ConfirmedStatus;
            uploadObject.Delayed = tripLeg.Delayed;
            uploadObject.DepartureDate = tripLeg.DepartureDateUTC;
            uploadObject.DepartureLocationID = tripLeg.DepartureLocationID;
            uploadObject.LastCheckIn = tripLeg.LastCheckIn;
            uploadObject.RequiresArrivalVerification = tripLeg.RequiresArrivalVerification;
            uploadObject.TaxReasonID = tripLeg.TaxReasonID;
            uploadObject.TravellerGUID = TravellerGUID;
            uploadObject.TravelTypeID = tripLeg.TravelTypeID;
            uploadObject.TripGUID = tripLeg.TripGUID;
            uploadObject.TripLegGUID = tripLeg.TripLegGUID;
            // Each stored property becomes a Key/Value pair in the body's Properties collection,
            // in list order; an empty list adds no pairs.
            foreach (var p in propertyList)
            {
                var jsonProperty = new RestProperty();
                jsonProperty.Key = p.Key;
                jsonProperty.Value = p.Value;
                uploadObject.Properties.Add(jsonProperty);
            }
            // The path has the shape /v1.1/Trips/{TripGUID}/TripLegs on the host named by the
            // Server preference.
            var url = "https://" + server + "/v1.1/Trips/" + tripLeg.TripGUID + "/TripLegs";
            // The body is serialized once and reused for the retry, so both attempts send
            // identical JSON.
            var json = JsonConvert.SerializeObject(uploadObject);
            Client = new HttpClient();
            // Twenty-second timeout. On expiry the send faults, .Result throws, and that fails
            // this leg.
            Client.Timeout = new TimeSpan(0, 0, 20);
            Client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            request = new HttpRequestMessage(HttpMethod.Post, url);
            // The token is sent as the whole Authorization header value, with no scheme prefix
            // added here.
            request.Headers.Add("Authorization", token);
            request.Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
            response = Client.SendAsync(request).Result;
            Response = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                Response = response.Content.ReadAsStringAsync().Result;
                return;
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // Attempt to reauthenticate
                token = PreLoader.Authenticate();
                // A new client and request message are built because an HttpRequestMessage cannot
                // be sent a second time.
                Client = new HttpClient();
                Client.Timeout = new TimeSpan(0, 0, 20);
                Client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                request = new HttpRequestMessage(HttpMethod.Post, url);
                request.Headers.Add("Authorization", token);
                request.Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                response = Client.SendAsync(request).Result;
                Response = response.Content.ReadAsStringAsync().Result;
                // There is only one retry: a second failure, including another 401, throws.
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception("Cannot add trip");
                }
                Response = response.Content.ReadAsStringAsync().Result;
                return;
            }
            else
            {
                // Any other status, 404 included, throws here, unlike the delete and action calls,
                // which treat 404 as done.
                throw new Exception("Cannot add trip");
            }
        }

        /// <summary>
        /// Server first, then local. If DeleteSync throws, the local row stays and the leg can be
        /// deleted again later. A 404 from the server counts as done, so a leg the server does not
        /// hold is still removed locally.
        /// </summary>
        public static void DeleteTripLeg(TripLeg tripLeg)
        {
            DeleteSync(tripLeg);
            OrmTripLeg.Delete(tripLeg.TripLegGUID);
        }

        private static void DeleteSync(TripLeg tripLeg)
        {
            HttpClient Client = null;

            String Response;
            HttpRequestMessage request = null;
            HttpResponseMessage response = null;
            var dh = DataHolder.getInstance();
            string server = dh.Preferences.GetString("Server", null);
            string token = dh.Preferences.GetString("token", null);
            Client = new HttpClient();
            Client.Timeout = new TimeSpan(0, 0, 20);
            // The leg's own GUID follows its trip's, giving
            // /v1.1/Trips/{TripGUID}/TripLegs/{TripLegGUID}.
            var url = "https://" + server + "/v1.1/Trips/" + tripLeg.TripGUID + "/TripLegs/" + tripLeg.TripLegGUID;
            request = new HttpRequestMessage(HttpMethod.Delete, url);
            request.Headers.Add("Authorization", token);
            response = Client.SendAsync(request).Result;
            Response = response.Content.ReadAsStringAsync().Result;
            // A 401 leads to one retry with a new token. A 404 means the server holds no such leg;
            // any other failing status throws, so the local leg is kept.
            if (response.IsSuccessStatusCode)
            {
                Response = response.Content.ReadAsStringAsync().Result;
                return;
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // Attempt to reauthenticate
                token = PreLoader.Authenticate();
                Client = new HttpClient();
                Client.Timeout = new TimeSpan(0, 0, 20);
                url = "https://" + server + "/v1.1/Trips/" + tripLeg.TripGUID + "/TripLegs/" + tripLeg.TripLegGUID;
                request = new HttpRequestMessage(HttpMethod.Delete, url);
                request.Headers.Add("Authorization", token);
                response = Client.SendAsync(request).Result;
                if (response.IsSuccessStatusCode)
                {
                    return;
                }
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    Console.WriteLine("Trip not found.");
                    return;
                }
                throw new Exception("Cannot delete trip");
            }
            else if (response.StatusCode != HttpStatusCode.NotFound)
            {
                throw new Exception("Cannot delete trip");
            }
        }

        /// <summary>
        /// Downloads every leg of a trip and upserts each locally. It converts leg times to the
        /// local zones of their locations, widens the trip's start and end dates with them, then
        /// removes synced local legs the server no longer lists. Any exception propagates to
        /// ProcessTripJSON.
        /// </summary>
        public static void FetchTripLegsAsync(Trip trip)
        {
            string Response = "";
            var dh = DataHolder.getInstance();
            HttpClient Client = null;
            HttpResponseMessage Response2 = null;
            HttpRequestMessage request = null;

            string server = dh.Preferences.GetString("Server", null);
            string TravellerGUID = dh.Preferences.GetString("TravellerGUID", null);
            string CustomerGUID = dh.Preferences.GetString("CustomerGUID", null);
            string token = dh.Preferences.GetString("token", null);
            Client = new HttpClient();
            Client.Timeout = new TimeSpan(0, 0, 20);
            // Lists all legs of this one trip. The retry below rebuilds the same URL.
            var url = "https://" + server + "/v1.1/Trips/" + trip.TripGUID + "/TripLegs";
            request = new HttpRequestMessage(HttpMethod.Get, url);
            request.Headers.Add("Authorization", token);
            Response2 = Client.SendAsync(request).Result;
            if (Response2.IsSuccessStatusCode)
            {
                Response = Response2.Content.ReadAsStringAsync().Result;
            }
            else if (Response2.StatusCode == HttpStatusCode.Unauthorized)
            {
                // Attempt to reauthenticate
                token = PreLoader.Authenticate();
                Client = new HttpClient();
                Client.Timeout = new TimeSpan(0, 0, 20);
                url = "https://" + server + "/v1.1/Trips/" + trip.TripGUID + "/TripLegs";
                request = new HttpRequestMessage(HttpMethod.Get, url);
                request.Headers.Add("Authorization", token);
                Response2 = Client.SendAsync(request).Result;
                if (!Response2.IsSuccessStatusCode)
                {
                    throw new Exception("Cannot retrieve trips");
                }
                Response = Response2.Content.ReadAsStringAsync().Result;
            }
            else
            {
                throw new Exception("Cannot retrieve trips");
            }
            var jsonTripLegs = JsonConvert.DeserializeObject<List<TripLegJSON>>(Response);
            // Local legs are read before any upsert, so the stale-leg step compares against what
            // was stored before this download.
            var localTripLegs = OrmTripLeg.GetAll(trip.TripGUID);
            var processedTripLegList = new List<TripLeg>();
            foreach (var jsonTripLeg in jsonTripLegs)
            {
                // ProcessTripLegJSON has already saved the leg with its dates still in UTC. The
                // local times set below are stored by the second save further down.
                var tripLeg = ProcessTripLegJSON(jsonTripLeg);
                // A location missing from the local store is fetched from the server. If that also
                // yields null, the whole download stops, leaving earlier legs and trip dates saved
                // and skipping the stale-leg removal.
                var departureLocation = OrmLocation.Get(tripLeg.DepartureLocationID);
                if (departureLocation == null)
                {
                    departureLocation = LocationProcessor.FetchLocationAsync(tripLeg.DepartureLocationID);
                    if (departureLocation == null)
                    {
                        throw new Exception("Cannot fetch departure location");
                    }
                }
                // The UTC time is converted with the location's TimeZone value, so departure and
                // arrival each use their own place's zone.
                tripLeg.DepartureDate = TimeZoneProcessor.UTCToLocalWindows(tripLeg.DepartureDateUTC, departureLocation.TimeZone);
                var arrivalLocation = OrmLocation.Get(tripLeg.ArrivalLocationID);
                if (arrivalLocation == null)
                {
                    arrivalLocation = LocationProcessor.FetchLocationAsync(tripLeg.ArrivalLocationID);
                    if (arrivalLocation == null)
                    {
                        throw new Exception("Cannot fetch arrival location");
                    }
                }
                tripLeg.ArrivalDate = TimeZoneProcessor.UTCToLocalWindows(tripLeg.ArrivalDateUTC, arrivalLocation.TimeZone);
                // The null check is needed because a lifted comparison against null is false.
                // These dates are the local times just converted, as the trip's dates are.
                if (trip.StartDate > tripLeg.DepartureDate || trip.StartDate == null)
                {
                    trip.StartDate = tripLeg.DepartureDate;
                }
                // Example: a trip with no dates whose legs depart at 10:00 and then 08:00 ends
                // with StartDate 08:00 from the check above. Arrivals at 12:00 and then 18:00 give
                // EndDate 18:00 from this check. Stored dates are only widened, never narrowed.
                if (trip.EndDate < tripLeg.ArrivalDate || trip.EndDate == null)
                {
                    trip.EndDate = tripLeg.ArrivalDate;
                }
                // The trip is saved after each leg, so a failure on a later leg still leaves the
                // widened dates from earlier legs stored.
                OrmTrip.Save(trip);
                OrmTripLeg.Save(tripLeg);
                processedTripLegList.Add(tripLeg);
            }
            // Check for trip legs that are no longer returned from the server; legs still
            // Pending upload are kept.
            foreach (var localTripLeg in localTripLegs)
            {
                // Linear scan of the downloaded legs by GUID. A local leg is removed only when no
                // downloaded leg matches it and its status is not the pending one.
                var processed = false;
                foreach (var processedTripLeg in processedTripLegList)
                {
                    if (processedTripLeg.TripLegGUID == localTripLeg.TripLegGUID)
                    {
                        processed = true;
                    }
                }
                if (processed == false && localTripLeg.SyncStatus != TripLeg.SYNC_STATUS_PENDING)
                {
                    OrmTripLeg.Delete(localTripLeg.TripLegGUID);
                }
            }
        }

        /// <summary>
        /// Builds a leg from the server record and saves it before returning. The local and UTC
        /// date fields both take the server's dates, and the caller overwrites the local fields
        /// after looking up time zones. The leg is marked Synced, and properties are merged only
        /// when the record carries a Properties array.
        /// </summary>
        private static TripLeg ProcessTripLegJSON(TripLegJSON jsonTripLeg)
        {
            var tripLeg = new TripLeg();
            var dh = DataHolder.getInstance();
            tripLeg.TripLegID = jsonTripLeg.TripLegID;
            tripLeg.TripLegGUID = jsonTripLeg.TripLegGUID;
            tripLeg.ArrivalDate = jsonTripLeg.ArrivalDate;
            tripLeg.ArrivalDateUTC = jsonTripLeg.ArrivalDate;
            tripLeg.ArrivalLocationID = jsonTripLeg.ArrivalLocationID;
            tripLeg.ConfirmedStatus = jsonTripLeg.ConfirmedStatus;
            tripLeg.Delayed = jsonTripLeg.Delayed;
            tripLeg.DepartureDate = jsonTripLeg.DepartureDate;
            tripLeg.DepartureDateUTC = jsonTripLeg.DepartureDate;
            tripLeg.DepartureLocationID = jsonTripLeg.DepartureLocationID;
            tripLeg.LastCheckIn = jsonTripLeg.LastCheckIn;
            tripLeg.LastModified = jsonTripLeg.LastModified;
            tripLeg.ModifiedBy = jsonTripLeg.ModifiedBy;
            tripLeg.RequiresArrivalVerification = jsonTripLeg.RequiresArrivalVerification;
            tripLeg.TaxReasonID = jsonTripLeg.TaxReasonID;
            tripLeg.TravelTypeID = jsonTripLeg.TravelTypeID;
            tripLeg.TripID = jsonTripLeg.TripID;
            tripLeg.TripGUID = jsonTripLeg.TripGUID;
            tripLeg.TripLegStatus = jsonTripLeg.TripLegStatus;
            tripLeg.SyncStatus = "Synced";
            // The leg is saved before its properties are merged, and the caller saves it again
            // once the dates are converted.
            OrmTripLeg.Save(tripLeg);
            if (jsonTripLeg.Properties != null)
            {
                PorcessTripLegProperties(tripLeg, jsonTripLeg.Properties);
            }
            return tripLeg;
        }

        /// <summary>
        /// Merges server properties into the leg's stored ones by Key. A matching local property
        /// gets the new value, an unknown key creates a new row, and local keys absent from the
        /// server stay in place. The local list is read only once, so two server entries with the
        /// same existing key update that one object and the later value wins.
        /// </summary>
        protected static void PorcessTripLegProperties(TripLeg tripLeg, RestProperty[] jsonProperies)
        {
            var localProperties = OrmTripLegProperty.GetAll(tripLeg.TripLegGUID);
            foreach (var jsonProperty in jsonProperies)
            {
                TripLegProperty restProperty = null;
                bool found = false;
                // The first local property whose Key matches exactly, with case counted, is used.
                foreach (var rp in localProperties)
                {
                    if (rp.Key == jsonProperty.Key)
                    {
                        found = true;
                        restProperty = rp;
                        break;
                    }
                }
                if (!found)
                {
                    restProperty = new TripLegProperty { TripLegGUID = tripLeg.TripLegGUID, Key = jsonProperty.Key };
                }
                restProperty.Value = jsonProperty.Value;
                OrmTripLegProperty.Save(restProperty);
            }
        }

        /// <summary>
        /// Sends the action to the server, then mirrors it locally. Confirm sets ConfirmedStatus to
        /// Confirmed, Arrive sets TripLegStatus to Arrived, and Deviate sets ConfirmedStatus to
        /// Deviation. Any other action changes no field, but the leg is still saved. A server 404
        /// returns normally, so the local change is applied in that case too.
        /// </summary>
        public static void ProcessAction(TripLeg tripLeg, string action)
        {
            try
            {
                InternalProcessAction(tripLeg, action);
                if (action == "Confirm")
                {
                    tripLeg.ConfirmedStatus = "Confirmed";
                }
                else
                if (action == "Arrive")
                {
                    tripLeg.TripLegStatus = "Arrived";
                }
                else
                if (action == "Deviate")
                {
                    tripLeg.ConfirmedStatus = "Deviation";
                }
                OrmTripLeg.Save(tripLeg);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // Rethrows as a plain Exception carrying only the message, so callers see neither
                // the original type nor its stack trace.
                throw new Exception(ex.Message);
            }
        }

        private static void InternalProcessAction(TripLeg tripLeg, string action)
        {
            var dh = DataHolder.getInstance();
            HttpClient Client = null;

            string Response;
            HttpRequestMessage request = null;
            HttpResponseMessage response = null;

            string server = dh.Preferences.GetString("Server", null);
            string TravellerGUID = dh.Preferences.GetString("TravellerGUID", null);
            string CustomerGUID = dh.Preferences.GetString("CustomerGUID", null);
            string token = dh.Preferences.GetString("token", null);
            Client = new HttpClient();
            // Thirty-second timeout, longer than the twenty seconds the other calls use.
            Client.Timeout = new TimeSpan(0, 0, 30);
            // This call uses the v1.0 path and a PUT with no body. The action string goes into the
            // query exactly as given.
            var url = "https://" + server + "/v1.0/Trips/" + tripLeg.TripGUID + "/TripLegs/" + tripLeg.TripLegGUID + "/Action?Action=" + action;
            request = new HttpRequestMessage(HttpMethod.Put, url);
            request.Headers.Add("Authorization", token);
            response = Client.SendAsync(request).Result;
            Response = response.Content.ReadAsStringAsync().Result;
            // A failing status other than 401 or 404 on the first attempt throws, so ProcessAction
            // leaves the local status as it was.
            if (response.IsSuccessStatusCode)
            {
                Response = response.Content.ReadAsStringAsync().Result;
                return;
            }
            else if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                // Attempt to reauthenticate
                token = PreLoader.Authenticate();
                Client = new HttpClient();
                Client.Timeout = new TimeSpan(0, 0, 30);
                request = new HttpRequestMessage(HttpMethod.Put, url);
                request.Headers.Add("Authorization", token);
                response = Client.SendAsync(request).Result;
                if (response.IsSuccessStatusCode)
                {
                    return;
                }
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    Console.WriteLine("Trip not found.");
                    return;
                }
                throw new Exception("Cannot action trip segment");
            }
            else if (response.StatusCode != HttpStatusCode.NotFound)
            {
                throw new Exception("Cannot action trip segment");
            }
        }
    }
}

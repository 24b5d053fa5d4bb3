/*
 * Keeps trip activities in step between local storage and the server, in the same pattern as the
 * accommodation processor. It uploads rows still waiting to be sent, deletes entries on the server
 * and then locally, and replaces a trip's local list with the server's. Each request reads Server
 * and token from the DataHolder Preferences, blocks with a 20-second timeout, and on 401
 * authenticates once and retries. On download, each activity's location is always fetched from the
 * server to convert its UTC dates to local time. The converted dates widen the trip's range, and
 * stored synced rows the server no longer returns are removed.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using com.welvelor.data;
using com.welvelor.JSON;
using com.welvelor.JSON.Send;
using Com.WelveLor;
using System.Threading.Tasks;

namespace com.welvelor.voyage
{
    /// <summary>
    /// Static only and without fields. The token, Server and TravellerGUID all come from the shared
    /// Preferences at each call.
    /// </summary>
    public class TripActivityProcessor
    {
        /// <summary>
        /// Control returns to the caller at the await while the pass runs on a thread-pool thread.
        /// Errors are caught and printed inside SyncUploadTripActivities.
        /// </summary>
        public static async void SynchronizeData()
        {
            await Task.Run(() =>
            {
                SyncUploadTripActivities();
            });
           
        }
        /// <summary>
        /// Only a failure outside the per-row loop reaches this catch, for example from GetPending
        /// or Authenticate. Its message is printed and the pass ends.
        /// </summary>
        public static void SyncUploadTripActivities()
        {
            try
            {
                InternalSyncUploadTripActivities();
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }
        public static void InternalSyncUploadTripActivities()
        {
            DataHolder instance = DataHolder.getInstance();
            // With no stored token it authenticates once before uploading. The returned value is
            // not kept, and each upload reads "token" from Preferences again.
            string token = instance.Preferences.GetString("token", null);
            if (token == null)
            {
                PreLoader.Authenticate();
            }
            List<TripActivity> pending = OrmTripActivity.GetPending();
            // Each pending activity is tried on its own. A row whose upload throws is saved back
            // as Pending, for the next pass to retry, and the loop goes on with the others.
            foreach (TripActivity tripActivity in pending)
            {
                try
                {
                    SyncUploadTripActivity(tripActivity);
                    tripActivity.SyncStatus = "Synced";
                    OrmTripActivity.Save(tripActivity);
                }
                catch (Exception exception)
                {
                    tripActivity.SyncStatus = "Pending";
                    OrmTripActivity.Save(tripActivity);
                    Console.WriteLine(exception.Message);
                }
            }
        }
        
        /// <summary>
        /// POSTs one activity to the trip's v1.1 TripActivities endpoint. A 2xx, or a 2xx on the
        /// single retry after 401, returns normally; anything else throws "Cannot add trip
        /// activity".
        /// </summary>
        private static void SyncUploadTripActivity(TripActivity tripActivity)
        {
            HttpClient httpClient = null;
            string content;
            HttpRequestMessage requestTripActivity = null;
            HttpResponseMessage responseTripActivity = null;
            DataHolder instance = DataHolder.getInstance();
            string Server = instance.Preferences.GetString("Server", null);
            string TravellerGUID = instance.Preferences.GetString("TravellerGUID", null);
            string token = instance.Preferences.GetString("token", null);
            TripActivitySendJSON sendJSON = new TripActivitySendJSON();
            // Unlike the accommodation body, this one carries the activity's Description. The
            // dates sent are the UTC fields.
            sendJSON.Description = tripActivity.Description;
            sendJSON.EndDate = tripActivity.EndDateUTC;
            sendJSON.LocationID = tripActivity.LocationID;
            sendJSON.StartDate = tripActivity.StartDateUTC;
            sendJSON.TravellerGUID = TravellerGUID;
            sendJSON.TripGUID = tripActivity.TripGUID;
            sendJSON.TripActivityGUID = tripActivity.TripActivityGUID;
            // The trip GUID goes in the path, while the activity GUID is sent only in the body.
            string requestUriString = "https://" + Server + "/v1.1/Trips/" + tripActivity.TripGUID + "/TripActivities";
            string jsonString = JsonConvert.SerializeObject(sendJSON);
            httpClient = new HttpClient();
            httpClient.Timeout = new TimeSpan(0, 0, 20);
            httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            requestTripActivity = new HttpRequestMessage(HttpMethod.Post, requestUriString);
            requestTripActivity.Headers.Add("Authorization", token);
            requestTripActivity.Content = new StringContent(jsonString, Encoding.UTF8, "application/json");
            responseTripActivity = httpClient.SendAsync(requestTripActivity).Result;
            content = responseTripActivity.Content.ReadAsStringAsync().Result;
            if (responseTripActivity.IsSuccessStatusCode)
            {
                content = responseTripActivity.Content.ReadAsStringAsync().Result;
            }
            else
            {
                // A new client and request are built for the retry, since a sent
                // HttpRequestMessage cannot be sent again. A failed retry of any status throws.
                if(responseTripActivity.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    token = PreLoader.Authenticate();
                    httpClient = new HttpClient();
                    httpClient.Timeout = new TimeSpan(0, 0, 20);
                    httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    requestTripActivity = new HttpRequestMessage(HttpMethod.Post, requestUriString);
                    requestTripActivity.Headers.Add("Authorization", token);
                    requestTripActivity.Content = new StringContent(jsonString, Encoding.UTF8, "application/json");
                    responseTripActivity = httpClient.SendAsync(requestTripActivity).Result;
                    content = responseTripActivity.Content.ReadAsStringAsync().Result;
                    if (!responseTripActivity.IsSuccessStatusCode)
                    {
                        throw new Exception("Cannot add trip activity");
                    }

                    content = responseTripActivity.Content.ReadAsStringAsync().Result;
                }
                else
                {
                    throw new Exception("Cannot add trip activity");
                }
            }
        }
        /// <summary>
        /// DeleteSync must succeed, or end on 404, before the local row is removed. Any exception
        /// it throws reaches the caller and the row stays stored.
        /// </summary>
        public static void DeleteTripActivity(TripActivity tripActivity)
        {
            DeleteSync(tripActivity);
            OrmTripActivity.Delete(tripActivity.TripActivityGUID);
        }
        /// <summary>
        /// A 2xx or 404 counts as deleted; any other failure throws, so the local row is kept.
        /// </summary>
        private static void DeleteSync(TripActivity tripActivity)
        {
            HttpClient httpClient = null;
            string content;
            HttpRequestMessage requestTripActivity = null;
            HttpResponseMessage responseTripActivity = null;
            DataHolder instance = DataHolder.getInstance();
            string Server = instance.Preferences.GetString("Server", null);
            string token = instance.Preferences.GetString("token", null);
            httpClient = new HttpClient();
            httpClient.Timeout = new TimeSpan(0, 0, 20);
            // The activity GUID is appended to the trip's collection path to address the single
            // entry.
            string requestUriString = "https://" + Server + "/v1.1/Trips/" + tripActivity.TripGUID + "/TripActivities/" + tripActivity.TripActivityGUID;
            requestTripActivity = new HttpRequestMessage(HttpMethod.Delete, requestUriString);
            requestTripActivity.Headers.Add("Authorization", token);
            responseTripActivity = httpClient.SendAsync(requestTripActivity).Result;
            content = responseTripActivity.Content.ReadAsStringAsync().Result;
            if (responseTripActivity.IsSuccessStatusCode)
            {
                content = responseTripActivity.Content.ReadAsStringAsync().Result;
            }
            else
            {
                if (responseTripActivity.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    // The retry uses the token returned by Authenticate, and only this one retry
                    // is made.
                    token = PreLoader.Authenticate();
                    httpClient = new HttpClient();
                    httpClient.Timeout = new TimeSpan(0, 0, 20);
                    requestUriString = "https://" + Server + "/v1.1/Trips/" + tripActivity.TripGUID + "/TripActivities/" + tripActivity.TripActivityGUID;
                    requestTripActivity = new HttpRequestMessage(HttpMethod.Delete, requestUriString);
                    requestTripActivity.Headers.Add("Authorization", token);
                    responseTripActivity = httpClient.SendAsync(requestTripActivity).Result;
                    if (responseTripActivity.IsSuccessStatusCode)
                    {
                        return;
                    }

                    // After the retry, 404 counts as already deleted. Every other failure throws.
                    if (responseTripActivity.StatusCode == System.Net.HttpStatusCode.NotFound)
                    {
                        Console.WriteLine("Trip activity not found.");
                    }
                    else
                    {
                        throw new Exception("Cannot delete activity");
                    }
                }
                else if (responseTripActivity.StatusCode != System.Net.HttpStatusCode.NotFound)
                {
                    throw new Exception("Cannot delete activity");
                }
            }
        }
        /// <summary>
        /// Downloads every activity of the trip from v1.1 and saves each one with local dates. It
        /// widens the trip's start and end to cover them and deletes stored synced activities the
        /// server did not return. Any failed request throws before anything is saved.
        /// </summary>
        public static void FetchTripActivityAsync(Trip trip)
        {
            string content = "";
            DataHolder instance = DataHolder.getInstance();
            HttpClient httpClient = null;
            HttpResponseMessage response = null;
            HttpRequestMessage request = null;
            string Server = instance.Preferences.GetString("Server", null);
            string TravellerGUID = instance.Preferences.GetString("TravellerGUID", null);
            string customerGUID = instance.Preferences.GetString("CustomerGUID", null);
            string token = instance.Preferences.GetString("token", null);
            httpClient = new HttpClient();
            httpClient.Timeout = new TimeSpan(0, 0, 20);
            string requestUriString = "https://" + Server + "/v1.1/Trips/" + trip.TripGUID + "/TripActivities";
            request = new HttpRequestMessage(HttpMethod.Get, requestUriString);
            request.Headers.Add("Authorization", token);
            response = httpClient.SendAsync(request).Result;
            if (response.IsSuccessStatusCode)
            {
                content = response.Content.ReadAsStringAsync().Result;
            }
            else
            {
                // Only 401 earns a re-authenticated retry. Any other failure, including 404,
                // throws "Cannot retrieve trip activities".
                if(response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    token = PreLoader.Authenticate();
                    httpClient = new HttpClient();
                    httpClient.Timeout = new TimeSpan(0, 0, 20);
                    requestUriString = "https://" + Server + "/v1.1/Trips/" + trip.TripGUID + "/TripActivities";
                    request = new HttpRequestMessage(HttpMethod.Get, requestUriString);
                    request.Headers.Add("Authorization", token);
                    response = httpClient.SendAsync(request).Result;
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new Exception("Cannot retrieve trip activities");
                    }

                    content = response.Content.ReadAsStringAsync().Result;
                    
                }
                else
                {
                    throw new Exception("Cannot retrieve trip activities");
                }
            }
            List<TripActivityJSON> tripsJSON = JsonConvert.DeserializeObject<List<TripActivityJSON>>(content);
            // This is taken before saving; local rows still Pending upload are kept below even if
            // the server does not return them.
            List<TripActivity> pendingInDB = OrmTripActivity.GetAll(trip.TripGUID);
            List<TripActivity> found = new List<TripActivity>();
            foreach (TripActivityJSON jsonTripActivity in tripsJSON)
            {
                // The row is first saved with UTC values in its local date fields, then saved
                // again at the end of the iteration after conversion.
                TripActivity tripActivity = ProcessTripActivityJSON(jsonTripActivity);
                // The location is always fetched from the server here, with no lookup in local
                // storage first. Its TimeZone converts both dates.
                var location = LocationProcessor.FetchLocationAsync(tripActivity.LocationID);
                tripActivity.StartDate = TimeZoneProcessor.UTCToLocalWindows(tripActivity.StartDateUTC, location.TimeZone);
                tripActivity.EndDate = TimeZoneProcessor.UTCToLocalWindows(tripActivity.EndDateUTC, location.TimeZone);
                // The trip range is widened after the UTC to local conversion, as the
                // accommodation download does, so it compares local values.
                if (trip.StartDate == null || trip.StartDate > tripActivity.StartDate)
                {
                    trip.StartDate = tripActivity.StartDate;
                }
                if (trip.EndDate == null || trip.EndDate < tripActivity.EndDate)
                {
                    trip.EndDate = tripActivity.EndDate;
                }
                // The trip is saved on every iteration, so its stored range follows each activity
                // as it is processed.
                OrmTrip.Save(trip);
                // This second save overwrites the row that ProcessTripActivityJSON stored,
                // replacing it with the converted local dates.
                OrmTripActivity.Save(tripActivity);
                found.Add(tripActivity);
            }
            // A stored activity is removed only if its GUID is missing from found and its status
            // is not SYNC_STATUS_PENDING. For example, with stored rows A (Synced), B (Pending)
            // and C (Synced) and a server list holding only C, A is deleted while B and C stay.
            foreach (TripActivity a in pendingInDB)
            {
                bool isFound = false;
                foreach (TripActivity b in found)
                {
                    if (b.TripActivityGUID == a.TripActivityGUID)
                    {
                        isFound = true;
                    }
                }
                if (!isFound && a.SyncStatus != TripActivity.SYNC_STATUS_PENDING)
                {
                    OrmTripActivity.Delete(a.TripActivityGUID);
                }
            }
        }
        /// <summary>
        /// Maps one server entry onto a new local row with the server's dates in both the UTC and
        /// the local fields. It marks the row Synced and saves it before returning.
        /// </summary>
        private static TripActivity ProcessTripActivityJSON(TripActivityJSON jsonTripActivity)
        {
            TripActivity tripActivity = new TripActivity();
            DataHolder instance = DataHolder.getInstance();
            tripActivity.Description = jsonTripActivity.Description;
            tripActivity.EndDateUTC = jsonTripActivity.EndDate;
            tripActivity.EndDate = jsonTripActivity.EndDate;
            tripActivity.LastModified = jsonTripActivity.LastModified;
            tripActivity.ModifiedBy = jsonTripActivity.ModifiedBy;
            // LocationID is read directly from the activity JSON, whereas the accommodation
            // mapping reads it from the nested Location details.
            tripActivity.LocationID = jsonTripActivity.LocationID;
            tripActivity.StartDate = jsonTripActivity.StartDate;
            tripActivity.StartDateUTC = jsonTripActivity.StartDate;
            tripActivity.Status = jsonTripActivity.Status;
            tripActivity.TripActivityID = jsonTripActivity.TripActivityID;
            tripActivity.TripGUID = jsonTripActivity.TripGUID;
            tripActivity.TripActivityGUID = jsonTripActivity.TripActivityGUID;
            tripActivity.TripID = jsonTripActivity.TripID;
            tripActivity.SyncStatus = "Synced";
            OrmTripActivity.Save(tripActivity);
            return tripActivity;
        }
    }
}

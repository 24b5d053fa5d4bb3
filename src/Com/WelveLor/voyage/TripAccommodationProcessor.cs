/*
 * Keeps trip accommodations in step between local storage and the server. It uploads rows still
 * waiting to be sent, deletes entries on the server and then locally, replaces a trip's local list
 * with the server's, and sends check-in and check-out actions. Every request reads Server and
 * token from the DataHolder Preferences, blocks on HttpClient with a 20-second timeout, and on 401
 * calls PreLoader.Authenticate and retries once with the token that call returns. Downloaded dates
 * arrive in UTC and are turned into local time for the accommodation's location; those local
 * values are then used to widen the trip's own start and end.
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
    /// Has only static methods and no fields. All shared state lives in the DataHolder Preferences
    /// and the Orm stores, so calls depend on whatever token and Server were last stored there.
    /// </summary>
    public class TripAccommodationProcessor
    {
        /// <summary>
        /// The caller gets control back at the await while the upload pass runs on a thread-pool
        /// thread. SyncUploadTripAccommodations already catches and prints every exception, so
        /// nothing from the pass comes back to the caller.
        /// </summary>
        public static async void SynchronizeData()
        {
            await Task.Run(() =>
            {
                SyncUploadTripAccommodations();
            });

        }
        /// <summary>
        /// Catches any failure that escapes the whole pass, such as one from GetPending or
        /// Authenticate, and writes only its message to the console. Failures of single rows are
        /// handled inside the loop and do not reach this point.
        /// </summary>
        public static void SyncUploadTripAccommodations()
        {
            try
            {
                InternalSyncUploadTripAccommodations();
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }
        public static void InternalSyncUploadTripAccommodations()
        {
            DataHolder instance = DataHolder.getInstance();
            string token = instance.Preferences.GetString("token", null);
            // With no stored token it authenticates once before the loop. The return value is
            // discarded here, and each upload reads "token" from Preferences again.
            if (token == null)
            {
                PreLoader.Authenticate();
            }
            List<TripAccommodation> pending = OrmTripAccommodation.GetPending();
            // Each row has its own try, so one failed upload does not stop the rest. For example,
            // with three pending rows where the second gets a 500, the first and third are saved
            // as Synced and the second is saved again as Pending, so the next pass retries it.
            foreach (TripAccommodation tripAccommodation in pending)
            {
                try
                {
                    SyncUploadTripAccommodation(tripAccommodation);
                    // A row is marked Synced only after SyncUploadTripAccommodation returns
                    // without throwing.
                    tripAccommodation.SyncStatus = "Synced";
                    OrmTripAccommodation.Save(tripAccommodation);
                }
                catch (Exception exception)
                {
                    tripAccommodation.SyncStatus = "Pending";
                    OrmTripAccommodation.Save(tripAccommodation);
                    Console.WriteLine(exception.Message);
                }
            }
        }

        /// <summary>
        /// POSTs one accommodation to the trip's v1.1 TripAccommodations endpoint. It returns
        /// normally on any 2xx, or on a 2xx after a single re-authenticated retry following 401.
        /// Every other outcome throws "Cannot add trip", and the caller then keeps the row Pending.
        /// </summary>
        private static void SyncUploadTripAccommodation(TripAccommodation tripAccommodation)
        {
            HttpClient httpClient = null;
            string content;
            HttpRequestMessage requestTripActivity = null;
            HttpResponseMessage responseTripActivity = null;
            DataHolder instance = DataHolder.getInstance();
            string Server = instance.Preferences.GetString("Server", null);
            string TravellerGUID = instance.Preferences.GetString("TravellerGUID", null);
            string token = instance.Preferences.GetString("token", null);
            TripAccommodationSendJSON sendJSON = new TripAccommodationSendJSON();
            // The body carries the UTC dates, not the local StartDate and EndDate. TravellerGUID
            // comes from Preferences rather than from the row.
            sendJSON.EndDate = tripAccommodation.EndDateUTC;
            sendJSON.LocationID = tripAccommodation.LocationID;
            sendJSON.StartDate = tripAccommodation.StartDateUTC;
            sendJSON.TravellerGUID = TravellerGUID;
            sendJSON.TripGUID = tripAccommodation.TripGUID;
            sendJSON.TripAccommodationGUID = tripAccommodation.TripAccommodationGUID;
            // The trip GUID sits in the path, and the accommodation's own GUID travels only in the
            // JSON body.
            string requestUriString = "https://" + Server + "/v1.1/Trips/" + tripAccommodation.TripGUID + "/TripAccommodations";
            string jsonString = JsonConvert.SerializeObject(sendJSON);
            httpClient = new HttpClient();
            // A timeout or connection error surfaces as an exception from .Result and is handled
            // by the caller's catch, the same way as a failed status.
            httpClient.Timeout = new TimeSpan(0, 0, 20);
            httpClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            requestTripActivity = new HttpRequestMessage(HttpMethod.Post, requestUriString);
            // The stored token is sent as the whole Authorization header value, and no scheme
            // prefix is added here.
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
                // Only 401 leads to re-authentication. A new client and request are built because
                // an HttpRequestMessage cannot be sent a second time.
                if (responseTripActivity.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    // The retry uses the token returned by Authenticate, not a value read back
                    // from Preferences.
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
                        // Any failed retry throws, including a second 401, so there is never more
                        // than one retry.
                        throw new Exception("Cannot add trip");
                    }

                    content = responseTripActivity.Content.ReadAsStringAsync().Result;
                }
                else
                {
                    throw new Exception("Cannot add trip");
                }
            }
        }
        /// <summary>
        /// The server delete runs first. If DeleteSync throws, the exception goes to the caller and
        /// the local row is kept; the local delete runs only after the server has accepted the
        /// delete or answered 404.
        /// </summary>
        public static void DeleteTripAccommodation(TripAccommodation tripAccommodation)
        {
            DeleteSync(tripAccommodation);
            OrmTripAccommodation.Delete(tripAccommodation.TripAccommodationGUID);
        }
        /// <summary>
        /// A 2xx response counts as deleted, and so does 404, since the server then holds no such
        /// entry. Any other failure throws, so the caller keeps the local row.
        /// </summary>
        private static void DeleteSync(TripAccommodation tripAccommodation)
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
            // The accommodation GUID is appended to the trip's collection path to address the
            // single entry.
            string requestUriString = "https://" + Server + "/v1.1/Trips/" + tripAccommodation.TripGUID + "/TripAccommodations/" + tripAccommodation.TripAccommodationGUID;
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
                    // As in the upload, a fresh client and request are built for the one retry
                    // with the returned token.
                    token = PreLoader.Authenticate();
                    httpClient = new HttpClient();
                    httpClient.Timeout = new TimeSpan(0, 0, 20);
                    requestUriString = "https://" + Server + "/v1.1/Trips/" + tripAccommodation.TripGUID + "/TripAccommodations/" + tripAccommodation.TripAccommodationGUID;
                    requestTripActivity = new HttpRequestMessage(HttpMethod.Delete, requestUriString);
                    requestTripActivity.Headers.Add("Authorization", token);
                    responseTripActivity = httpClient.SendAsync(requestTripActivity).Result;
                    if (responseTripActivity.IsSuccessStatusCode)
                    {
                        return;
                    }

                    // After the retry, 404 means the entry is already gone from the server and is
                    // treated as deleted. Any other failure throws.
                    if (responseTripActivity.StatusCode == System.Net.HttpStatusCode.NotFound)
                    {
                        Console.WriteLine("Trip accommodation not found.");
                    }
                    else
                    {
                        throw new Exception("Cannot delete accommodation");
                    }
                }
                else if (responseTripActivity.StatusCode != System.Net.HttpStatusCode.NotFound)
                {
                    throw new Exception("Cannot delete accommodation");
                }
            }
        }
        /// <summary>
        /// Despite the name this is synchronous. It replaces the local accommodations of the trip
        /// with the server list, widens the trip's start and end to cover them, and deletes any
        /// synced local row the server no longer returns.
        /// </summary>
        public static void FetchTripAccommodationsAsync(Trip trip)
        {
            // Starts empty and is filled only on a 2xx. Every non-2xx path throws before the JSON
            // is parsed.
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
            // Reads from the v1.2 endpoint, while upload and delete use v1.1.
            string requestUriString = "https://" + Server + "/v1.2/Trips/" + trip.TripGUID + "/TripAccommodations";
            request = new HttpRequestMessage(HttpMethod.Get, requestUriString);
            request.Headers.Add("Authorization", token);
            response = httpClient.SendAsync(request).Result;
            if (response.IsSuccessStatusCode)
            {
                content = response.Content.ReadAsStringAsync().Result;
            }
            else
            {
                // On 401 the request is rebuilt with a fresh token and tried once more. A failed
                // retry throws, and so does any other first-time failure, including 404.
                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    token = PreLoader.Authenticate();
                    httpClient = new HttpClient();
                    httpClient.Timeout = new TimeSpan(0, 0, 20);
                    requestUriString = "https://" + Server + "/v1.2/Trips/" + trip.TripGUID + "/TripAccommodations";
                    request = new HttpRequestMessage(HttpMethod.Get, requestUriString);
                    request.Headers.Add("Authorization", token);
                    response = httpClient.SendAsync(request).Result;
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new Exception("Cannot retrieve trip accommodations");
                    }

                    content = response.Content.ReadAsStringAsync().Result;

                }
                else
                {
                    throw new Exception("Cannot retrieve trip accommodations");
                }
            }
            List<TripAccommodationJSON> tripsJSON = JsonConvert.DeserializeObject<List<TripAccommodationJSON>>(content);
            // This snapshot of the trip's stored rows is taken before the loop saves the server's
            // rows, and it feeds the pruning step below.
            List<TripAccommodation> pendingInDB = OrmTripAccommodation.GetAll(trip.TripGUID);
            List<TripAccommodation> found = new List<TripAccommodation>();
            foreach (TripAccommodationJSON jsonTripAccommodation in tripsJSON)
            {
                // ProcessTripAccommodationJSON already saves the row, with the UTC values in its
                // local date fields. If no location is found, that row keeps those values, is not
                // added to found, and is deleted below if it was already stored as synced.
                TripAccommodation tripAccommodation = ProcessTripAccommodationJSON(jsonTripAccommodation);
                // The location is looked up in three steps, and each step runs only if the one
                // before it found nothing: the local store, then the location embedded in the
                // JSON, then a fetch from the server.
                Location location = OrmLocation.Get(tripAccommodation.LocationID);
                if (location == null)
                {
                    location = LocationProcessor.ProcessLocationJSON(jsonTripAccommodation.Location);
                }
                if (location == null)
                {
                    location = LocationProcessor.FetchLocationAsync(tripAccommodation.LocationID);
                }
                if (location != null)
                {
                    // Both dates are converted with the time zone of the location, and the row is
                    // saved again with its local values.
                    tripAccommodation.StartDate = TimeZoneProcessor.UTCToLocalWindows(tripAccommodation.StartDateUTC, location.TimeZone);
                    tripAccommodation.EndDate = TimeZoneProcessor.UTCToLocalWindows(tripAccommodation.EndDateUTC, location.TimeZone);
                    OrmTripAccommodation.Save(tripAccommodation);
                    // The trip's range only grows. For example, with a null trip start, an
                    // accommodation starting on the 10th sets it to the 10th, a later one starting
                    // on the 8th moves it to the 8th, and one starting on the 12th leaves it
                    // unchanged. The end works the same way with the later date.
                    if (trip.StartDate == null || trip.StartDate > tripAccommodation.StartDate)
                    {
                        trip.StartDate = tripAccommodation.StartDate;
                    }
                    if (trip.EndDate == null || trip.EndDate < tripAccommodation.EndDate)
                    {
                        trip.EndDate = tripAccommodation.EndDate;
                    }
                    // The trip is saved once for each accepted accommodation, so the stored range
                    // is current after every step.
                    OrmTrip.Save(trip);
                    found.Add(tripAccommodation);
                }
            }
            // Any synced local row whose GUID the server did not return is deleted; entries still
            // Pending upload are kept.
            foreach (TripAccommodation a in pendingInDB)
            {
                bool isFound = false;
                foreach (TripAccommodation b in found)
                {
                    // Matching uses the GUID only. The scan goes on after a match, which does not
                    // change the result.
                    if (b.TripAccommodationGUID == a.TripAccommodationGUID)
                    {
                        isFound = true;
                    }
                }
                // A row missing from found survives only while its SyncStatus equals
                // SYNC_STATUS_PENDING.
                if (!isFound && a.SyncStatus != TripAccommodation.SYNC_STATUS_PENDING)
                {
                    OrmTripAccommodation.Delete(a.TripAccommodationGUID);
                }
            }
        }
        /// <summary>
        /// Maps one server entry onto a new local row, saves it as Synced, and returns it. The
        /// server's dates go into both the UTC and the local fields, and the caller later replaces
        /// the local ones after time-zone conversion.
        /// </summary>
        private static TripAccommodation ProcessTripAccommodationJSON(TripAccommodationJSON jsonTripAccommodation)
        {
            TripAccommodation tripAccommodation = new TripAccommodation();
            DataHolder instance = DataHolder.getInstance();
            tripAccommodation.EndDate = jsonTripAccommodation.EndDate;

            tripAccommodation.EndDateUTC = jsonTripAccommodation.EndDate;
            tripAccommodation.LastModified = jsonTripAccommodation.LastModified;
            // LocationID is read through the nested Location.LocationDetails objects, so if either
            // one is null this throws and the whole download stops.
            tripAccommodation.LocationID = jsonTripAccommodation.Location.LocationDetails.LocationID;
            tripAccommodation.ModifiedBy = jsonTripAccommodation.ModifiedBy;
            tripAccommodation.StartDate = jsonTripAccommodation.StartDate;
            tripAccommodation.StartDateUTC = jsonTripAccommodation.StartDate;
            tripAccommodation.Status = jsonTripAccommodation.Status;
            tripAccommodation.TripAccommodationID = jsonTripAccommodation.TripAccommodationID;
            tripAccommodation.TripID = jsonTripAccommodation.TripID;
            tripAccommodation.TripAccommodationGUID = jsonTripAccommodation.TripAccommodationGUID;
            tripAccommodation.TripGUID = jsonTripAccommodation.TripGUID;
            // The check-in and check-out flags come from whether the server sent a date, not from
            // the date's value. For example, a CheckedInDate with a null CheckedOutDate gives
            // CheckedIn 1 and CheckedOut 0.
            if (jsonTripAccommodation.CheckedInDate == null)
            {
                tripAccommodation.CheckedIn = 0;
            }
            else
            {
                tripAccommodation.CheckedIn = 1;
            }
            if (jsonTripAccommodation.CheckedOutDate == null)
            {
                tripAccommodation.CheckedOut = 0;
            }
            else
            {
                tripAccommodation.CheckedOut = 1;
            }
            tripAccommodation.SyncStatus = "Synced";
            OrmTripAccommodation.Save(tripAccommodation);
            return tripAccommodation;
        }
        /// <summary>
        /// Sends an action to the server, and only after the server has accepted it sets the
        /// matching local flag and saves the row. An action other than "CheckIn" or "CheckOut"
        /// still saves the row, with its flags unchanged.
        /// </summary>
        public static void ProcessAction(TripAccommodation tripAccommodation, string action)
        {
            try
            {
                InternalProcessAction(tripAccommodation, action);

                if (action == "CheckIn")
                {
                    tripAccommodation.CheckedIn = 1;
                }else if (action == "CheckOut")
                {
                    tripAccommodation.CheckedOut = 1;
                }
                OrmTripAccommodation.Save(tripAccommodation);
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
                // Any failure is printed and then rethrown as a plain Exception that carries only
                // the message, so the caller sees neither the original type nor its stack.
                throw new Exception(exception.Message);
            }
        }
        /// <summary>
        /// PUTs to the entry's v1.2 Action endpoint with the action in the query string, as given.
        /// A 404, whether on the first attempt or after the 401 retry, returns normally, so
        /// ProcessAction still sets the local flag in that case.
        /// </summary>
        private static void InternalProcessAction(TripAccommodation tripAccommodation, string action)
        {
            HttpClient httpClient = null;
            string content;
            HttpRequestMessage request = null;
            HttpResponseMessage response = null;
            DataHolder instance = DataHolder.getInstance();
            string Server = instance.Preferences.GetString("Server", null);
            string TravellerGUID = instance.Preferences.GetString("TravellerGUID", null);
            string token = instance.Preferences.GetString("token", null);
            httpClient = new HttpClient();
            httpClient.Timeout = new TimeSpan(0, 0, 20);
            string requestUriString = "https://" + Server + "/v1.2/Trips/" + tripAccommodation.TripGUID + "/TripAccommodations/" + tripAccommodation.TripAccommodationGUID + "/Action?Action=" + action;
            request = new HttpRequestMessage(HttpMethod.Put, requestUriString);
            request.Headers.Add("Authorization", token);
            response = httpClient.SendAsync(request).Result;
            content = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                content = response.Content.ReadAsStringAsync().Result;
            }
            else
            {
                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    token = PreLoader.Authenticate();
                    httpClient = new HttpClient();
                    httpClient.Timeout = new TimeSpan(0, 0, 20);
                    // The retry reuses the same URI and sends only the new token; the request has
                    // no body.
                    request = new HttpRequestMessage(HttpMethod.Put, requestUriString);
                    request.Headers.Add("Authorization", token);
                    response = httpClient.SendAsync(request).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        return;
                    }

                    // After a retry on 401, 404 is treated as done and any other failure throws.
                    if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                    {
                        Console.WriteLine("Trip not found.");
                        return;
                    }
                    else
                    {
                        throw new Exception("Cannot action trip accommodation");
                    }
                }
                else if (response.StatusCode != System.Net.HttpStatusCode.NotFound)
                {
                    // Any first-attempt status other than 401 or 404 throws, and ProcessAction
                    // then leaves the local flags as they were.
                    throw new Exception("Cannot action trip accommodation");
                }
            }
        }
    }
}

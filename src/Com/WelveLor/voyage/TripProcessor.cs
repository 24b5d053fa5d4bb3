/*
 * Synchronizes trips between the local store and the trip server over HTTPS. Downloads come in two
 * passes. An initial fetch by status records a LastTripSync mark, and an updated fetch needs that
 * mark and asks for trips changed since its date. Each returned trip is upserted or deleted, and
 * then its legs, accommodations, vehicles and activities are fetched in turn. Uploads post pending
 * trips and mark each one Synced or Pending. Deletes reach the server before the local row is
 * removed. Server, traveller and token come from the DataHolder preferences, and every call except
 * delete retries once after re-authenticating on a 401.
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
    public class TripProcessor
    {
        public const string STATUS_IN_PROGRESS = "In Progress";
        public const string STATUS_NOT_STARTED = "Not Started";

        /// <summary>
        /// The second task starts only after the first finishes, so pending local trips are posted
        /// before updates are pulled. Because the method is async void, callers cannot await the
        /// pair, and both steps log their failures instead of throwing.
        /// </summary>
        public static async void SynchronizeData()
        {
            await Task.Run(() =>
            {
                SyncUploadTrips();
            });

            await Task.Run(() =>
            {
                FetchUpdatedTripsAsync();
            });
        }

        /// <summary>
        /// Only prints any failure. When that happens, the LastTripSync mark is left as it was.
        /// </summary>
        public static void FetchTripsAsync(string status)
        {
            try
            {
                InternalFetchTripsAsync(status);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private static void InternalFetchTripsAsync(string status)
        {
            string Response = "";
            var dh = DataHolder.getInstance();
            HttpClient Client = null;
            HttpResponseMessage Response2 = null;
            HttpRequestMessage request = null;
            DateTime now = DateTime.UtcNow;
            // The mark is taken before the request and cut to whole minutes in UTC, so 14:37:52
            // becomes 14:37:00. Changes made while this fetch runs therefore fall after the
            // recorded time.
            DateTime truncated = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
            string server = dh.Preferences.GetString("Server", null);
            string TravellerGUID = dh.Preferences.GetString("TravellerGUID", null);
            string CustomerGUID = dh.Preferences.GetString("CustomerGUID", null);
            string token = dh.Preferences.GetString("token", null);
            Client = new HttpClient();
            Client.Timeout = new TimeSpan(0, 0, 20);
            // Trips are selected by traveller and the given status with Action=Initial. The
            // updated pass uses Action=Updated and a date instead.
            var url = "https://" + server + "/v1.1/Trips?TravellerGUID=" + TravellerGUID + "&Action=Initial&Status=" + status;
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
                 url = "https://" + server + "/v1.1/Trips?TravellerGUID=" + TravellerGUID + "&Action=Initial&Status=" + status;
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
            var jsonTrips = JsonConvert.DeserializeObject<List<TripJSON>>(Response);
            // A failing trip throws out of this loop, so the mark below is written only when every
            // returned trip was processed.
            foreach (var jsonTrip in jsonTrips)
            {
                ProcessTripJSON(jsonTrip);
            }
            // Don't forget to save the update date
            var prefEdit = dh.Preferences.Edit();
            // The format carries no zone suffix, and the updated pass reads it back with
            // DateTime.Parse.
            prefEdit.PutString("LastTripSync", truncated.ToString("yyyy-MM-ddTHH:mm:ss",
                            System.Globalization.CultureInfo.InvariantCulture));
            prefEdit.Commit();
        }

        public static void FetchUpdatedTripsAsync()
        {
            try
            {
                InternalFetchUpdatedTripsAsync();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private static void InternalFetchUpdatedTripsAsync()
        {
            bool ok = true;
            string Response = "";
            var dh = DataHolder.getInstance();
            HttpClient Client = null;
            HttpResponseMessage Response2 = null;
            HttpRequestMessage request = null;
            string server = dh.Preferences.GetString("Server", null);
            string TravellerGUID = dh.Preferences.GetString("TravellerGUID", null);
            string CustomerGUID = dh.Preferences.GetString("CustomerGUID", null);
            string token = dh.Preferences.GetString("token", null);
            DateTime now = DateTime.UtcNow;
            DateTime truncated = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
            DateTime dateSince;
            string lastTripSync = dh.Preferences.GetString("LastTripSync", null);
            // Without a mark from an initial fetch, this pass does nothing, so FetchTripsAsync
            // must have completed once first.
            if (lastTripSync != null)
            {
                // The mark is moved back five minutes, but only its date is sent, so the server
                // query works by whole day. A mark at 00:03 becomes 23:58 on the previous day, so
                // that earlier date is requested.
                dateSince = DateTime.Parse(lastTripSync).AddMinutes(-5);
            }
            else
            {
                return;
            }
            Client = new HttpClient();
            Client.Timeout = new TimeSpan(0, 0, 20);
            var url = "https://" + server + "/v1.1/Trips?TravellerGUID=" + TravellerGUID + "&Action=Updated&Date=" + dateSince.ToString("yyyy-MM-dd");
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
                url = "https://" + server + "/v1.1/Trips?TravellerGUID=" + TravellerGUID + "&Action=Updated&Date=" + dateSince.ToString("yyyy-MM-dd");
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
            var jsonTrips = JsonConvert.DeserializeObject<List<TripJSON>>(Response);
            foreach (var jsonTrip in jsonTrips)
            {
                // Unlike the initial pass, one failing trip does not stop the rest; it only clears
                // ok.
                try
                {
                    ProcessTripJSON(jsonTrip);
                }
                catch (Exception)
                {
                    ok = false;
                }
            }
            // After any failure the mark stays put, so the next run asks again from the same date.
            if (ok)
            {
                // Don't forget to save the update date
                var prefEdit = dh.Preferences.Edit();
                prefEdit.PutString("LastTripSync", truncated.ToString("yyyy-MM-ddTHH:mm:ss",
                                System.Globalization.CultureInfo.InvariantCulture));
                prefEdit.Commit();
            }
        }

        /// <summary>
        /// Applies one server trip locally. Deleted or Cancelled removes the stored trip and
        /// fetches nothing else. Otherwise the stored trip, or a new one, takes the server's IDs,
        /// name, description, status and archive flag. It is saved before its children are fetched,
        /// and FetchTripLegsAsync saves it again while widening its dates. Start and end dates are
        /// not taken from the record, so a stored range can grow here but not shrink.
        /// </summary>
        private static void ProcessTripJSON(TripJSON jsonTrip)
        {
            if (jsonTrip.TripStatus == "Deleted" || jsonTrip.TripStatus == "Cancelled")
            {
                OrmTrip.Delete(jsonTrip.TripGUID);
                return;
            }
            var trip = OrmTrip.Get(jsonTrip.TripGUID);
            if (trip == null)
            {
                trip = new Trip();
            }
            var dh = DataHolder.getInstance();
            trip.TripID = jsonTrip.TripID;
            trip.TripGUID = jsonTrip.TripGUID;
            trip.TripName = jsonTrip.TripName;
            trip.TripDescription = jsonTrip.TripDescription;
            trip.TripStatus = jsonTrip.TripStatus;
            trip.Archived = jsonTrip.Archived;
            OrmTrip.Save(trip);
            // Children are fetched in this order, and the first failure skips the rest. The
            // rethrown exception carries only the message, and the trip keeps its previous
            // SyncStatus.
            try
            {
                TripLegProcessor.FetchTripLegsAsync(trip);
                TripAccommodationProcessor.FetchTripAccommodationsAsync(trip);
                TripVehicleProcessor.FetchTripVehiclesAsync(trip);
                TripActivityProcessor.FetchTripActivityAsync(trip);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                throw new Exception(ex.Message);
            }
            trip.SyncStatus = "Synced";
            OrmTrip.Save(trip);
        }

        /// <summary>
        /// Posts every pending trip without catching errors or changing SyncStatus. The first
        /// failure propagates, and the remaining trips are not sent.
        /// </summary>
        public static void UploadTrips()
        {
            var dh = DataHolder.getInstance();
            string token = dh.Preferences.GetString("token", null);
            if (token == null)
            {
                PreLoader.Authenticate();
            }
            var tripPendingList = OrmTrip.GetPending();
            foreach (var trip in tripPendingList)
            {
                SyncUploadTrip(trip);
            }
        }

        public static void SyncUploadTrips()
        {
            try
            {
                InternalSyncUploadTrips();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private static void InternalSyncUploadTrips()
        {
            var dh = DataHolder.getInstance();
            string token = dh.Preferences.GetString("token", null);
            if (token == null)
            {
                PreLoader.Authenticate();
            }
            var tripPendingList = OrmTrip.GetPending();
            foreach (var trip in tripPendingList)
            {
                // Failures are handled per trip: a failed post marks that trip Pending and the
                // loop continues.
                try
                {
                    SyncUploadTrip(trip);
                    trip.SyncStatus = "Synced";
                    OrmTrip.Save(trip);
                }
                catch(Exception ex)
                {
                    trip.SyncStatus = "Pending";
                    OrmTrip.Save(trip);
                    Console.WriteLine(ex.Message);
                }
            }
        }

        /// <summary>
        /// Posts the trip's name, description and GUID along with the stored traveller GUID; dates,
        /// status and child records are not in the body. Returns only on success, after at most one
        /// 401 retry, and throws otherwise.
        /// </summary>
        private static void SyncUploadTrip(Trip trip)
        {
            HttpClient Client = null;

            String Response;
            HttpRequestMessage request = null;
            HttpResponseMessage response = null;
            var dh = DataHolder.getInstance();
            string server = dh.Preferences.GetString("Server", null);
            string TravellerGUID = dh.Preferences.GetString("TravellerGUID", null);
            string token = dh.Preferences.GetString("token", null);
            var uploadObject = new TripSendJSON();
            uploadObject.TravellerGUID = TravellerGUID;
            uploadObject.TripDescription = trip.TripDescription;
            uploadObject.TripGUID = trip.TripGUID;
            uploadObject.TripName = trip.TripName;

            var url = "https://" + server + "/v1.1/Trips";
            var json = JsonConvert.SerializeObject(uploadObject);
            Client = new HttpClient();
            Client.Timeout = new TimeSpan(0, 0, 20);
            Client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            request = new HttpRequestMessage(HttpMethod.Post, url);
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
                // A fresh client and request are built because a sent request message cannot be
                // reused. The same JSON body is sent again.
                Client = new HttpClient();
                Client.Timeout = new TimeSpan(0, 0, 20);
                Client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

                request = new HttpRequestMessage(HttpMethod.Post, url);
                request.Headers.Add("Authorization", token);
                request.Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                response = Client.SendAsync(request).Result;
                Response = response.Content.ReadAsStringAsync().Result;
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception("Cannot add trip");
                }
                Response = response.Content.ReadAsStringAsync().Result;
                return;
            }
            else
            {
                throw new Exception("Cannot add trip");
            }
        }

        /// <summary>
        /// Local removal runs only when DeleteSync returns, so a failed server delete keeps the
        /// trip stored.
        /// </summary>
        public static void DeleteTrip(Trip trip)
        {
            DeleteSync(trip);
            OrmTrip.Delete(trip.TripGUID);
        }

        /// <summary>
        /// This call has no re-authentication step, so a 401 falls through to the throw. Success
        /// and 404 both return, so a trip the server does not hold is still removed locally.
        /// </summary>
        private static void DeleteSync(Trip trip)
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
            var url = "https://" + server + "/v1.1/Trips/" + trip.TripGUID;
            request = new HttpRequestMessage(HttpMethod.Delete, url);
            request.Headers.Add("Authorization", token);
            response = Client.SendAsync(request).Result;
            Response = response.Content.ReadAsStringAsync().Result;
            if (response.IsSuccessStatusCode)
            {
                Response = response.Content.ReadAsStringAsync().Result;
                return;
            }
            else if (response.StatusCode == HttpStatusCode.NotFound)
            {
                Console.WriteLine("Trip not found.");
                return;
            }
            throw new Exception("Cannot delete trip");
        }
    }
}

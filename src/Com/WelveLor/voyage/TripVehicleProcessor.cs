using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using com.welvelor.data;
using com.welvelor.JSON;
using com.welvelor.JSON.Send;
using Com.WelveLor;

namespace com.welvelor.voyage
{
    /// <summary>
    /// Keeps car rentals in step with the server, following the same steps as the activity
    /// processor. All HTTP calls block on .Result.
    /// </summary>
    public class TripVehicleProcessor
    {
        /// <summary>
        /// Being async void, failures cannot be awaited or observed. The work runs on a pool
        /// thread.
        /// </summary>
        public static async void SynchronizeData()
        {
            await Task.Run(() =>
            {
                SyncUploadTripVehicles();
            });
        }

        /// <summary>
        /// Uploads each pending rental on its own. A rental is marked Synced only after the server
        /// accepts it; a failed one stays Pending for the next run. Failures only reach the console.
        /// </summary>
        public static void SyncUploadTripVehicles()
        {
            try
            {
                if (DataHolder.getInstance().Preferences.GetString("token", null) == null)
                {
                    PreLoader.Authenticate();
                }
                foreach (TripVehicle tripVehicle in OrmTripVehicle.GetPending())
                {
                    try
                    {
                        SyncUploadTripVehicle(tripVehicle);
                        tripVehicle.SyncStatus = TripVehicle.SYNC_STATUS_SYNCED;
                        OrmTripVehicle.Save(tripVehicle);
                    }
                    catch (Exception exception)
                    {
                        Console.WriteLine(exception.Message);
                    }
                }
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }

        /// <summary>
        /// Posts one rental with its UTC dates.
        /// </summary>
        private static void SyncUploadTripVehicle(TripVehicle tripVehicle)
        {
            TripVehicleSendJSON sendJSON = new TripVehicleSendJSON();
            sendJSON.TripGUID = tripVehicle.TripGUID;
            sendJSON.TripVehicleGUID = tripVehicle.TripVehicleGUID;
            sendJSON.TravellerGUID = DataHolder.getInstance().Preferences.GetString("TravellerGUID", null);
            sendJSON.PickupDate = tripVehicle.PickupDateUTC;
            sendJSON.DropOffDate = tripVehicle.DropOffDateUTC;
            sendJSON.PickupLocationID = tripVehicle.PickupLocationID;
            sendJSON.DropOffLocationID = tripVehicle.DropOffLocationID;
            HttpResponseMessage response = ServiceCall.Send(HttpMethod.Post, "/v1.1/Trips/" + tripVehicle.TripGUID + "/TripVehicles", JsonConvert.SerializeObject(sendJSON));
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Cannot add trip vehicle");
            }
        }

        /// <summary>
        /// The server copy is deleted first; 404 counts as already deleted. Any other failure
        /// throws and keeps the local row.
        /// </summary>
        public static void DeleteTripVehicle(TripVehicle tripVehicle)
        {
            HttpResponseMessage response = ServiceCall.Send(HttpMethod.Delete, "/v1.1/Trips/" + tripVehicle.TripGUID + "/TripVehicles/" + tripVehicle.TripVehicleGUID, null);
            if (!response.IsSuccessStatusCode && response.StatusCode != HttpStatusCode.NotFound)
            {
                throw new Exception("Cannot delete trip vehicle");
            }
            OrmTripVehicle.Delete(tripVehicle.TripVehicleGUID);
        }

        /// <summary>
        /// Synchronous despite its name. It mirrors the server's rentals into the local store, with
        /// pick-up and drop-off each in the local time of its own location, widens the trip's dates
        /// and removes synced local rentals the server no longer lists. A location that cannot be found
        /// throws and ends the download.
        /// </summary>
        public static void FetchTripVehiclesAsync(Trip trip)
        {
            HttpResponseMessage response = ServiceCall.Send(HttpMethod.Get, "/v1.1/Trips/" + trip.TripGUID + "/TripVehicles", null);
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Cannot retrieve trip vehicles");
            }
            List<TripVehicleJSON> vehiclesJSON = JsonConvert.DeserializeObject<List<TripVehicleJSON>>(response.Content.ReadAsStringAsync().Result);
            List<TripVehicle> inDB = OrmTripVehicle.GetAll(trip.TripGUID);
            HashSet<string> found = new HashSet<string>();
            foreach (TripVehicleJSON jsonTripVehicle in vehiclesJSON)
            {
                TripVehicle tripVehicle = new TripVehicle();
                tripVehicle.TripVehicleID = jsonTripVehicle.TripVehicleID;
                tripVehicle.TripVehicleGUID = jsonTripVehicle.TripVehicleGUID;
                tripVehicle.TripID = jsonTripVehicle.TripID;
                tripVehicle.TripGUID = jsonTripVehicle.TripGUID;
                tripVehicle.PickupLocationID = jsonTripVehicle.PickupLocationID;
                tripVehicle.DropOffLocationID = jsonTripVehicle.DropOffLocationID;
                tripVehicle.PickupDateUTC = jsonTripVehicle.PickupDate;
                tripVehicle.DropOffDateUTC = jsonTripVehicle.DropOffDate;
                tripVehicle.PickupDate = TimeZoneProcessor.UTCToLocalWindows(jsonTripVehicle.PickupDate, GetLocation(tripVehicle.PickupLocationID).TimeZone);
                tripVehicle.DropOffDate = TimeZoneProcessor.UTCToLocalWindows(jsonTripVehicle.DropOffDate, GetLocation(tripVehicle.DropOffLocationID).TimeZone);
                tripVehicle.Status = jsonTripVehicle.Status;
                tripVehicle.ModifiedBy = jsonTripVehicle.ModifiedBy;
                tripVehicle.LastModified = jsonTripVehicle.LastModified;
                tripVehicle.SyncStatus = TripVehicle.SYNC_STATUS_SYNCED;
                OrmTripVehicle.Save(tripVehicle);
                found.Add(tripVehicle.TripVehicleGUID);
                if (trip.StartDate == null || trip.StartDate > tripVehicle.PickupDate)
                {
                    trip.StartDate = tripVehicle.PickupDate;
                }
                if (trip.EndDate == null || trip.EndDate < tripVehicle.DropOffDate)
                {
                    trip.EndDate = tripVehicle.DropOffDate;
                }
                OrmTrip.Save(trip);
            }
            foreach (TripVehicle tripVehicle in inDB)
            {
                if (!found.Contains(tripVehicle.TripVehicleGUID) && tripVehicle.SyncStatus != TripVehicle.SYNC_STATUS_PENDING)
                {
                    OrmTripVehicle.Delete(tripVehicle.TripVehicleGUID);
                }
            }
        }

        /// <summary>
        /// The stored location, or else the server's copy, which is then stored.
        /// </summary>
        private static Location GetLocation(int locationID)
        {
            Location location = OrmLocation.Get(locationID) ?? LocationProcessor.FetchLocationAsync(locationID);
            if (location == null)
            {
                throw new Exception("Cannot fetch location " + locationID);
            }
            return location;
        }
    }
}

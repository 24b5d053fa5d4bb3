using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Android.Gms.Location;
using Android.Locations;
using Newtonsoft.Json;
using com.welvelor.data;
using com.welvelor.JSON;
using Com.WelveLor;
using Location = Android.Locations.Location;

namespace com.welvelor.voyage
{
    /// <summary>
    /// Registers the device with the service for tracking, and checks in each location fix.
    /// </summary>
    public class TrackingProcessor
    {
        /// <summary>
        /// Registers the device under the given user with Basic credentials, before they are stored
        /// in preferences. Wrong credentials (401) or any other failure throw.
        /// </summary>
        public static void Register(string userName, string password, string deviceId, string server)
        {
            HttpClient httpClient = new HttpClient();
            httpClient.Timeout = new TimeSpan(0, 0, 30);
            byte[] bytes = Encoding.ASCII.GetBytes(userName + ":" + password);
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(bytes));
            string json = JsonConvert.SerializeObject(new { DeviceID = deviceId });
            HttpResponseMessage response = httpClient.PostAsync("https://" + server + "/v1.0/Users/" + userName + "/Devices", new StringContent(json, Encoding.UTF8, "application/json")).Result;
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception("Cannot register device");
            }
        }

        /// <summary>
        /// Ignored while privacy is on. Otherwise the fix becomes the last one; the Geocoder's address
        /// gives the position's place and, when its country is known, the current country (its ISO3
        /// code in "Current Country"); the position is stored, checked in under the "DeviceID"
        /// preference, and marked Sent. On 401 it authenticates once and retries; any other failure
        /// throws and leaves the position Pending.
        /// </summary>
        public static void CheckIn(Location location)
        {
            DataHolder holder = DataHolder.getInstance();
            if (holder.Preferences.GetBoolean("Privacy Enabled", false))
            {
                return;
            }
            holder.LastFix = DateTime.UtcNow;
            holder.LastLocation = location;

            TrackingPosition position = new TrackingPosition();
            position.Latitude = location.Latitude;
            position.Longitude = location.Longitude;
            position.Speed = location.Speed;
            position.Course = location.Bearing;
            position.BatteryLevel = holder.Preferences.GetInt("BatteryLevel", -1);
            position.TimeStamp = holder.LastFix.Value;
            IList<Address> addresses = new Geocoder(Android.App.Application.Context).GetFromLocation(location.Latitude, location.Longitude, 1);
            if (addresses.Count > 0)
            {
                position.Address = addresses[0].GetAddressLine(0);
                position.City = addresses[0].Locality;
                position.State = addresses[0].AdminArea;
                position.Country = addresses[0].CountryName;
                Country country = OrmCountry.GetByISO2(addresses[0].CountryCode);
                if (country != null)
                {
                    holder.CurrentCountry = country;
                    holder.Preferences.Edit().PutString("Current Country", country.ISOCode3).Commit();
                }
            }
            OrmTrackingPosition.Save(position);

            CheckInJSON checkIn = new CheckInJSON();
            checkIn.DeviceID = holder.Preferences.GetString("DeviceID", null);
            checkIn.TimeStamp = position.TimeStamp;
            checkIn.TrackingPosition = new TrackingPositionJSON
            {
                GUID = position.GUID, Latitude = position.Latitude, Longitude = position.Longitude, Address = position.Address, City = position.City,
                State = position.State, Country = position.Country, Emergency = position.Emergency, Speed = position.Speed, Course = position.Course,
                BatteryLevel = position.BatteryLevel, TimeStamp = position.TimeStamp
            };
            string path = "/v1.0/Devices/" + checkIn.DeviceID + "/CheckIns";
            string json = JsonConvert.SerializeObject(checkIn);
            ServiceCall.Read(HttpMethod.Post, path, json, "Cannot check in");
            position.Status = TrackingPosition.STATUS_SENT;
            OrmTrackingPosition.Save(position);
        }

    }

    /// <summary>
    /// Hears the fused provider's fixes on the UI thread and checks each in off it; a failed check-in
    /// is only written to the console.
    /// </summary>
    public class TrackingCallback : LocationCallback
    {
        public override async void OnLocationResult(LocationResult result)
        {
            try
            {
                await Task.Run(() => TrackingProcessor.CheckIn(result.LastLocation));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}

// Stand-in for Xamarin.Essentials, Play services location, Android.Locations, telephony and Reachability:
// the device's network state, its location fixes, a geocoder over NodaTime's zone locations, the device's
// id, and a real reachability check.
using System;
using System.Collections.Generic;
using System.Linq;
using NodaTime.TimeZones;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4,
    }

    public static class Connectivity
    {
        /// <summary>
        /// Internet unless the device is switched offline.
        /// </summary>
        public static bool Offline { get; set; }

        public static NetworkAccess NetworkAccess => Offline ? NetworkAccess.None : NetworkAccess.Internet;
    }
}

namespace Android.Gms.Location
{
    public static class LocationServices
    {
        public static FusedLocationProviderClient GetFusedLocationProviderClient(Android.Content.Context context) => new FusedLocationProviderClient();
    }

    public class FusedLocationProviderClient
    {
        /// <summary>
        /// The callback hears, on the UI thread, each fix the device's `location LAT LON` gives.
        /// </summary>
        public void RequestLocationUpdates(LocationRequest request, LocationCallback callback, Android.OS.Looper looper) => Android.StandIn.Driver.LocationCallbacks.Add(callback);
    }

    public class LocationRequest
    {
        public static LocationRequest Create() => new LocationRequest();

        public LocationRequest SetInterval(long millis) => this;
    }

    public class LocationCallback : Java.Lang.Object
    {
        public virtual void OnLocationResult(LocationResult result)
        {
        }
    }

    public class LocationResult : Java.Lang.Object
    {
        internal LocationResult(Android.Locations.Location location)
        {
            LastLocation = location;
        }

        public Android.Locations.Location LastLocation { get; }
    }
}

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public float Speed { get; set; }
        public float Bearing { get; set; }
    }

    public class Address : Java.Lang.Object
    {
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string Locality { get; set; }
        public string AdminArea { get; set; }

        public string GetAddressLine(int index) => Locality + ", " + CountryName;
    }

    public class Geocoder
    {
        public Geocoder(Android.Content.Context context)
        {
        }

        /// <summary>
        /// One address: the nearest of NodaTime's zone locations (zone.tab), by the angle between the
        /// points: its country (ISO2 code and name), its zone's city, and its comment (the part of the
        /// country the zone covers) as the area, or none.
        /// </summary>
        public IList<Address> GetFromLocation(double latitude, double longitude, int maxResults)
        {
            double r = Math.PI / 180;
            TzdbZoneLocation nearest = TzdbDateTimeZoneSource.Default.ZoneLocations.OrderByDescending(z =>
                Math.Sin(latitude * r) * Math.Sin(z.Latitude * r) + Math.Cos(latitude * r) * Math.Cos(z.Latitude * r) * Math.Cos((longitude - z.Longitude) * r)).First();
            return new[] { new Address { CountryCode = nearest.CountryCode, CountryName = nearest.CountryName,
                Locality = nearest.ZoneId.Substring(nearest.ZoneId.LastIndexOf('/') + 1).Replace('_', ' '), AdminArea = nearest.Comment == "" ? null : nearest.Comment } };
        }
    }
}

namespace Android.Telephony
{
    public class TelephonyManager : Java.Lang.Object
    {
        /// <summary>
        /// The device's own id: made once and kept in the device's data folder.
        /// </summary>
        public string DeviceId
        {
            get
            {
                string path = System.IO.Path.Combine(Android.App.Application.DataFolder, "device_id");
                if (!System.IO.File.Exists(path))
                {
                    System.IO.File.WriteAllText(path, "35" + new System.Random().NextInt64(1000000000000, 9999999999999));
                }
                return System.IO.File.ReadAllText(path);
            }
        }
    }
}

namespace Reachability.Net.XamarinAndroid
{
    public class Reachability
    {
        public Reachability(string url)
        {
        }

        /// <summary>
        /// Really tries the host ("name" or "name:port"): it resolves and takes a connection, on port 443
        /// unless another is given, within two seconds; nothing is reachable while the device is offline.
        /// </summary>
        public bool IsHostReachable(string host)
        {
            if (Xamarin.Essentials.Connectivity.Offline || string.IsNullOrEmpty(host))
            {
                return false;
            }
            try
            {
                using (var client = new System.Net.Sockets.TcpClient())
                {
                    string[] parts = host.Split(':');
                    return client.ConnectAsync(parts[0], parts.Length > 1 ? int.Parse(parts[1]) : 443).Wait(2000) && client.Connected;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}

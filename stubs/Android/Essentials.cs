// Stand-in for Xamarin.Essentials, Play services location, telephony and Reachability: the device's
// network state, fix and id, and a real reachability check.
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
    public class FusedLocationProviderClient
    {
    }
}

namespace Android.Locations
{
    public class Location
    {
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

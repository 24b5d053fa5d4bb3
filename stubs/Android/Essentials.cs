// Stand-in for Xamarin.Essentials and Play services location: the device's network state and fix.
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

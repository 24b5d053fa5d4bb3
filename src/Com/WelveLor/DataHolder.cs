/*
 * Keeps app-wide state in one shared instance that getInstance returns: the app's private
 * preferences file, the location client and last fix, the authentication token, and in-memory
 * caches of settings, countries, travel types and airlines. The instance is created when the class
 * is first used, and callers read and replace its properties directly.
 */
using Android.App;
using Android.Content;
using Android.Locations;
using Com.WelveLor;
using com.welvelor.data;

using System;
using System.Collections.Generic;

namespace Com.WelveLor
{
    public class DataHolder
    {
        /// <summary>
        /// Built on first use of the class; the constructor reads Application.Context, so the
        /// Android application must already exist by then.
        /// </summary>
        private static DataHolder holder = new DataHolder();

        public DataHolder()
        {
            Preferences = Android.App.Application.Context.GetSharedPreferences("VM_Expense", FileCreationMode.Private);
            FusedLocationProviderClient = null;
            Token = null;
            DatabaseLock = new object();
            AuthenticationLastAccessed = null;
            CountryDictionary = new Dictionary<string, com.welvelor.data.Country>();
            TravelTypeDictionary = new Dictionary<int, com.welvelor.data.TravelType>();
            AirlineList = new List<com.welvelor.data.Airline>();
            Settings = null;
            TravellerSettings = null;
            TravelTypeCommercialFlight = null;
            LastWorkerRun = null;
        }

        public Android.Gms.Location.FusedLocationProviderClient FusedLocationProviderClient { get; set; }

        public DateTime? LastWorkerRun { get; set; }

        public ISharedPreferences Preferences { get; }

        public AppSettings Settings { get; set; }
        public object DatabaseLock { get; set; }
        public TravellerSettings TravellerSettings { get; set; }
        public Country CurrentCountry { get; set; }
        /// <summary>
        /// RefreshCountryAsync in PreLoader adds entries here under the three-letter ISO code.
        /// </summary>
        public Dictionary<string, Country> CountryDictionary { get; set; }
        public Dictionary<int, TravelType> TravelTypeDictionary { get; set; }
        public List<Airline> AirlineList { get; set; }
        public byte[] EncryptionKey { get; set; }
        public DateTime? AuthenticationLastAccessed { get; set; }
        /// <summary>
        /// PreLoader sends this as the raw Authorization header value; it is set only when
        /// authentication succeeds.
        /// </summary>
        public string Token { get; set; }
        public DateTime? LastFix { get; set; }
        public Android.Locations.Location LastLocation { get; set; }
        public TravelType TravelTypeCommercialFlight { get; set; }

        public static DataHolder getInstance()
        {
            return holder;
        }
    }
}

/*
 * Loads startup state into the DataHolder singleton and syncs reference data with a REST server
 * whose host comes from the "Server" preference. PreLoad initializes local tables, seeds a privacy
 * preference, then runs FetchData, which authenticates, fetches traveller identifiers when none
 * are stored, and copies settings, countries, travel types and airlines from the local store into
 * DataHolder. The airline and country methods pull JSON lists through MakeCall, then save new rows
 * and append them to DataHolder's collections. MakeCall and GetTaveller send the stored token and,
 * on a 401, call Authenticate once and retry; Authenticate stores the new token in DataHolder and
 * preferences.
 */
using Android.Content;
using Com.WelveLor;
using Com.WelveLor.REST.JSON;
using com.welvelor.JSON;
using com.welvelor;
using com.welvelor.data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace Com.WelveLor
{
    public class PreLoader
    {
        /// <summary>
        /// Order matters: tables are initialized before FetchData reads them. Any exception from
        /// FetchData is swallowed, so startup continues with whatever DataHolder fields were filled
        /// before the failing step.
        /// </summary>
        public static void PreLoad()
        {
            DataHolder currentUser = DataHolder.getInstance();

            string username = currentUser.Preferences.GetString("Username", null);
            string password = currentUser.Preferences.GetString("Password", null);
            string server = currentUser.Preferences.GetString("Server", null);

            DatabaseInitialize();

            // The default is written only when the key is absent, so a value the user already set
            // is kept; Commit writes it synchronously before fetching starts.
            if (!currentUser.Preferences.Contains("Privacy Enabled"))
            {
                ISharedPreferencesEditor editor = currentUser.Preferences.Edit();
                editor.PutBoolean("Privacy Enabled", false);
                editor.Commit();
            }

            try
            {
                FetchData();
            }
            catch { }
        }

        /// <summary>
        /// Authentication failures are ignored here, so later requests use whatever Token already
        /// holds. Exceptions from the traveller lookup or the local store are not caught and end
        /// the method early, leaving later fields unset; PreLoad catches them.
        /// </summary>
        public static void FetchData()
        {
            DataHolder currentUser = DataHolder.getInstance();

            try
            {
                string token = Authenticate();
            }
            catch(Exception) { }
            // The traveller lookup runs only while no TravellerGUID is stored; GetTaveller saves
            // one on success, so later runs skip the network call.
            if (currentUser.Preferences.GetString("TravellerGUID", null) == null)
            {
                 string userName = currentUser.Preferences.GetString("Username", null);
                 GetTaveller(userName);
            }
                currentUser.Settings = com.welvelor.data.OrmAppSettings.Get();
            currentUser.TravellerSettings = com.welvelor.data.OrmTravellerSettings.Get();

            Dictionary<string, Country> countryDictionary = com.welvelor.data.OrmCountry.GetAll();
            // Countries are merged rather than replaced: a key already in memory keeps its
            // existing entry, while travel types and airlines below replace their collections
            // outright.
            foreach (var kvp in countryDictionary)
            {
                if (!currentUser.CountryDictionary.ContainsKey(kvp.Key))
                {
                    currentUser.CountryDictionary.Add(kvp.Key, kvp.Value);
                }
            }

            string currentCountryCode = currentUser.Preferences.GetString("Current Country", null);
            // With no stored country code, CurrentCountry keeps its previous value.
            if (currentCountryCode != null)
            {
                com.welvelor.data.Country country = com.welvelor.data.OrmCountry.GetByCountryCode(currentCountryCode);
                currentUser.CurrentCountry = country;
            }

            Dictionary<int, TravelType> travelTypeDictionary = com.welvelor.data.OrmTravelType.GetAll();
            currentUser.TravelTypeDictionary = travelTypeDictionary;

            List<com.welvelor.data.Airline> airlineList = com.welvelor.data.OrmAirline.GetAll();
            currentUser.AirlineList = airlineList;

            currentUser.TravelTypeCommercialFlight = com.welvelor.data.OrmTravelType.Get("Commercial Flight");
        }

        /// <summary>
        /// Calls each table's Initialize in a fixed order inside one try block. The first exception
        /// stops the remaining calls and only its message is written to the console, so later
        /// tables are left uninitialized and the caller is not told.
        /// </summary>
        private static void DatabaseInitialize()
        {
            try
            {
                com.welvelor.data.OrmCountry.Initialize();
                com.welvelor.data.Tax.Rule.CountryRule.OrmCountryState.Initialize();
                com.welvelor.data.OrmAlert.Initialize();
                com.welvelor.data.OrmCountryProfile.Initialize();
                com.welvelor.data.OrmCountryProfileData.Initialize();
                com.welvelor.data.OrmTravelType.Initialize();
                com.welvelor.data.OrmTrip.Initialize();
                com.welvelor.data.OrmTripLeg.Initialize();
                com.welvelor.data.OrmTripLegProperty.Initialize();
                com.welvelor.data.OrmTripAccommodation.Initialize();
                com.welvelor.data.OrmTripActivity.Initialize();
                com.welvelor.data.OrmTripVehicle.Initialize();
                com.welvelor.data.OrmLocation.Initialize();
                com.welvelor.data.OrmLocationAddress.Initialize();
                com.welvelor.data.OrmLocationType.Initialize();
                com.welvelor.data.OrmLocationTypeProperty.Initialize();
                com.welvelor.data.OrmLocationTypePropertyValue.Initialize();
                com.welvelor.data.OrmAirline.Initialize();
                com.welvelor.data.OrmFlightInfo.Initialize();
                com.welvelor.data.OrmAirport.Initialize();
                com.welvelor.data.OrmAppSettings.Initialize();
                com.welvelor.data.OrmTravellerSettings.Initialize();
                com.welvelor.data.OrmTrackingPosition.Initialize();
                com.welvelor.data.OrmSubscription.Initialize();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Because the method is async void, callers cannot await it or observe its exceptions.
        /// With isAsync false it blocks on Result instead of awaiting. Every airline in the
        /// response is saved and appended to AirlineList with no check for existing entries, unlike
        /// RefreshAirlineAsync.
        /// </summary>
        public static async void FetchAirlineAsync(Boolean isAsync)
        {
            DataHolder customerHolder = DataHolder.getInstance();
            List<com.welvelor.data.Airline> newAirlineList = new List<com.welvelor.data.Airline>();

            string response = null;
            if (isAsync)
            {
                response = await MakeCall("v1.0/Data/Travel/Flight/Airlines", "");
            }
            else
            {
                response = MakeCall("v1.0/Data/Travel/Flight/Airlines", "").Result;
            }
            // MakeCall returns empty text on failure, and JsonConvert yields null for empty text,
            // so the early return below also covers failed requests.
            List<AirlineJSON> airlineList = JsonConvert.DeserializeObject<List<AirlineJSON>>(response);
            if (airlineList == null)
            {
                return;
            }
            foreach (AirlineJSON airlineJson in airlineList)
            {
                com.welvelor.data.Airline newAirline = new com.welvelor.data.Airline();
                newAirline.IATACode = airlineJson.IATACode;
                newAirline.ICAOCode = airlineJson.ICAOCode;
                newAirline.Name = airlineJson.Name;
                com.welvelor.data.OrmAirline.Save(newAirline);
                customerHolder.AirlineList.Add(newAirline);
            }
                
        }

        /// <summary>
        /// Refreshes airlines incrementally: each response item is looked up in the local store by
        /// Name and only the misses are collected, then saved and appended in a second pass.
        /// Example: a response with airlines A and B where A is already stored saves and appends
        /// only B.
        /// </summary>
        public static async void RefreshAirlineAsync(Boolean isAsync)
        {
            DataHolder customerHolder = DataHolder.getInstance();
            List<Airline> newAirlineList = new List<Airline>();

            string response = null;
            if (isAsync)
            {
                response = await MakeCall("v1.0/Data/Travel/Flight/Airlines", "");
            }
            else
            {
                response = MakeCall("v1.0/Data/Travel/Flight/Airlines", "").Result;
            }
            List<AirlineJSON> airlineList = JsonConvert.DeserializeObject<List<AirlineJSON>>(response);
            if (airlineList == null)
            {
                return;
            }
            foreach (AirlineJSON item in airlineList)
            {
                Airline airline = com.welvelor.data.OrmAirline.Get(item.Name);
                if (airline == null)
                {
                    airline = new Airline();
                    airline.IATACode = item.IATACode;
                    airline.ICAOCode = item.ICAOCode;
                    airline.Name = item.Name;
                    newAirlineList.Add(airline);
                }
            }
            foreach (Airline airline in newAirlineList)
            {
                com.welvelor.data.OrmAirline.Save(airline);
                customerHolder.AirlineList.Add(airline);
            }
        }

        /// <summary>
        /// Same two-pass pattern as RefreshAirlineAsync, but new countries are detected by looking
        /// up IsoCode3 in the in-memory CountryDictionary rather than in the local store, so the
        /// result depends on what FetchData has already loaded into that dictionary.
        /// </summary>
        public static async void RefreshCountryAsync(Boolean isAsync)
        {
            DataHolder customerHolder = DataHolder.getInstance();
            List<Country> newCountryList = new List<Country>();

            string response = null;
            if (isAsync)
            {
                response = await MakeCall("countries/all", "");
            }
            else
            {
                response = MakeCall("countries/all", "").Result;
            }
            List<CountryJSON> countryList = JsonConvert.DeserializeObject<List<CountryJSON>>(response);
            if (countryList == null)
            {
                return;
            }
            foreach (CountryJSON item in countryList)
            {
                if (!customerHolder.CountryDictionary.ContainsKey(item.IsoCode3))
                {
                    Country country = new Country();
                    country.ISOCode2 = item.IsoCode2;
                    country.ISOCode3 = item.IsoCode3;
                    country.Name = item.Name;
                    newCountryList.Add(country);
                }
            }
            foreach (Country country in newCountryList)
            {
                com.welvelor.data.OrmCountry.Save(country);
                // Entries are added under the three-letter ISO code, the same key checked in the
                // first loop.
                customerHolder.CountryDictionary.Add(country.ISOCode3, country);
            }
        }

        private static async System.Threading.Tasks.Task<string> MakeCall(string parameter, string json)
        {
            string responseValue = "";
            DataHolder _instance = DataHolder.getInstance();
            HttpClient _client = null;
            HttpResponseMessage _response = null;
            HttpRequestMessage _request = null;

            string server = _instance.Preferences.GetString("Server", null);

            _client = new HttpClient();
            _client.Timeout = new TimeSpan(hours: 0, minutes: 0, seconds: 20);
            _request = new HttpRequestMessage(HttpMethod.Get, "https://" + server + "/" + parameter);

            _request.Headers.Add("Authorization", _instance.Token);

            _response = await _client.SendAsync(_request);

            if (_response.IsSuccessStatusCode)
            {
                responseValue = await _response.Content.ReadAsStringAsync();
            }
            else if (_response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                // Get a new token and redo the request
                string result = Authenticate();

                // A new request message is built because an HttpRequestMessage cannot be sent
                // twice. The header picks up the Token that Authenticate just stored, or the old
                // one if authentication failed.
                _client = new HttpClient();
                _client.Timeout = new TimeSpan(hours: 0, minutes: 0, seconds: 20);
                _request = new HttpRequestMessage(HttpMethod.Get, "https://" + server + "/" + parameter);

                _request.Headers.Add("Authorization", _instance.Token);

                _response = await _client.SendAsync(_request);
                // Only a successful retry is read; a second failure returns the empty text.
                if (_response.IsSuccessStatusCode)
                {
                    responseValue = await _response.Content.ReadAsStringAsync();
                }

            }
            return responseValue;
        }

        /// <summary>
        /// Reads Username, Password and Server from preferences and sends them as HTTP Basic
        /// credentials: "user:password" is ASCII-encoded and then Base64-encoded, so "ann:pw"
        /// becomes "YW5uOnB3". The GET blocks on Result with a 15-second timeout. On success the
        /// first ticket becomes the token. On 401 only the Authorized flag is cleared and null is
        /// returned; any other status changes nothing and also returns null.
        /// </summary>
        public static string Authenticate()
        {
            string token = null;
            DataHolder currentUser = DataHolder.getInstance();

            var httpClient = new HttpClient();
            string userName = currentUser.Preferences.GetString("Username", null);
            string password = currentUser.Preferences.GetString("Password", null);
            string server = currentUser.Preferences.GetString("Server", null);

            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(userName + ":" + password);
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(bytes));
            string restURL = "https://" + server + "/v1.1/Authentication";
            // The URL has no placeholders, so string.Format leaves it unchanged unless the server
            // text contains braces, which would make Format throw.
            var uri = new Uri(string.Format(restURL, string.Empty));
            httpClient.Timeout = new TimeSpan(hours: 0, minutes: 0, seconds: 15);
            HttpResponseMessage response = httpClient.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
            {
                string content = response.Content.ReadAsStringAsync().Result;
                List<TicketJSON> ticketList = JsonConvert.DeserializeObject<List<TicketJSON>>(content);
                // The first element of the returned list supplies the ticket. It is stored both in
                // memory and under the "token" preference, and Authorized is set to true in the
                // same Commit.
                token = ticketList[0].ticket;
                currentUser.Token = token;
                ISharedPreferencesEditor editor = currentUser.Preferences.Edit();
                editor.PutString("token", token);
                editor.PutBoolean("Authorized", true);
                editor.Commit();
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                ISharedPreferencesEditor editor = currentUser.Preferences.Edit();
                editor.PutBoolean("Authorized", false);
                editor.Commit();
            }
            return token;
        }

        /// <summary>
        /// Same flow as the parameterless overload, with three differences: the credentials and
        /// server come from the arguments and are not saved, the timeout is 30 seconds, and it
        /// returns null without any request when Xamarin.Essentials reports no Internet access.
        /// </summary>
        public static string Authenticate(string userName, string password, string server)
        {
            string token = null;
            DataHolder currentUser = DataHolder.getInstance();

            var httpClient = new HttpClient();
            var connectivity = Xamarin.Essentials.Connectivity.NetworkAccess;
            if (connectivity != Xamarin.Essentials.NetworkAccess.Internet)
            {
                return null;
            }
            byte[] bytes = System.Text.Encoding.ASCII.GetBytes(userName + ":" + password);
            httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", Convert.ToBase64String(bytes));
            string restURL = "https://" + server + "/v1.1/Authentication";
            httpClient.Timeout = new TimeSpan(hours: 0, minutes: 0, seconds: 30);
            var uri = new Uri(string.Format(restURL, string.Empty));
            HttpResponseMessage response = httpClient.GetAsync(uri).Result;

            if (response.IsSuccessStatusCode)
            {
                string content = response.Content.ReadAsStringAsync().Result;
                List<TicketJSON> ticketList = JsonConvert.DeserializeObject<List<TicketJSON>>(content);
                token = ticketList[0].ticket;
                currentUser.Token = token;
                ISharedPreferencesEditor editor = currentUser.Preferences.Edit();
                editor.PutString("token", token);
                editor.PutBoolean("Authorized", true);
                editor.Commit();
            }
            else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                ISharedPreferencesEditor editor = currentUser.Preferences.Edit();
                editor.PutBoolean("Authorized", false);
                editor.Commit();
            }

            return token;
        }

        /// <summary>
        /// Synchronous counterpart of MakeCall for the /v1.0/Users/{userName}/Traveller endpoint:
        /// it blocks on each Result, retries once after Authenticate on a 401, and then stores the
        /// first traveller's identifiers in preferences. The retry client sets no timeout, so it
        /// uses HttpClient's default.
        /// </summary>
        public static void GetTaveller(string userName)
        {
            string result = "";
            DataHolder currentUser = DataHolder.getInstance();
            HttpClient _client = null;
            HttpResponseMessage _response = null;
            HttpRequestMessage _request = null;

            string server = currentUser.Preferences.GetString("Server", null);

            _client = new HttpClient();
            _client.Timeout = new TimeSpan(hours: 0, minutes: 0, seconds: 20);
            _request = new HttpRequestMessage(HttpMethod.Get, "https://" + server + "/v1.0/Users/" + userName + "/Traveller");

            _request.Headers.Add("Authorization", currentUser.Token);

            _response = _client.SendAsync(_request).Result;

            if (_response.IsSuccessStatusCode)
            {
                result = _response.Content.ReadAsStringAsync().Result;
            }
            else if (_response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                // Get a new token and redo the request
                string token = Authenticate();

                _client = new HttpClient();
                _request = new HttpRequestMessage(HttpMethod.Get, "https://" + server + "/v1.0/Users/" + userName + "/Traveller");

                _request.Headers.Add("Authorization", currentUser.Token);

                _response = _client.SendAsync(_request).Result;
                if (_response.IsSuccessStatusCode)
                {
                    result = _response.Content.ReadAsStringAsync().Result;
                }

            }
            // If both attempts fail, result stays empty, deserialization gives null and nothing is
            // written; an empty list is ignored too.
            List<TravellerJSON> travellerList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<TravellerJSON>>(result);
            if (travellerList != null && travellerList.Count > 0)
            {
                // All four identifiers go into one Commit. Setting TravellerGUID here is what
                // stops FetchData from calling this again.
                ISharedPreferencesEditor editor = currentUser.Preferences.Edit();
                TravellerJSON traveller = travellerList[0];
                editor.PutInt("TravellerID", (int)traveller.TravellerID);
                editor.PutString("TravellerGUID", traveller.TravellerGUID);
                editor.PutInt("CustomerID", (int)traveller.CustomerID);
                editor.PutString("CustomerGUID", traveller.CustomerGUID);
                editor.Commit();
            }
        }
    }
}

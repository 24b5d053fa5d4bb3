using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using com.welvelor.data;
using com.welvelor.JSON;
using Com.WelveLor;

namespace com.welvelor.voyage
{
    /// <summary>
    /// Fetches locations, location types and airports from the server and keeps them in the local
    /// store, and uploads locations the traveller adds. All HTTP calls block on .Result.
    /// </summary>
    public class LocationProcessor
    {
        /// <summary>
        /// Synchronous despite its name. Fetches one location, stores it with its addresses and
        /// type values and returns it. Any failure returns null.
        /// </summary>
        public static Location FetchLocationAsync(int locationID)
        {
            try
            {
                string content = Call(HttpMethod.Get, "/v1.0/Locations/" + locationID, null);
                return ProcessLocationJSON(JsonConvert.DeserializeObject<LocationJSON>(content));
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
                return null;
            }
        }

        /// <summary>
        /// Stores a location as the server sent it: the location row, its addresses (the old ones
        /// are removed first) and its location-type property values.
        /// </summary>
        public static Location ProcessLocationJSON(LocationJSON jsonLocation)
        {
            LocationDetailsJSON details = jsonLocation.LocationDetails;
            Location location = new Location();
            location.LocationID = details.LocationID;
            location.LocationGUID = details.LocationGUID;
            location.LocationTypeID = details.LocationTypeID;
            location.CustomerID = details.CustomerID;
            location.Place = details.Place;
            location.City = details.City;
            location.County = details.County;
            location.State = details.State;
            location.Country = details.Country;
            location.Latitude = details.Latitude;
            location.Longitude = details.Longitude;
            location.TimeZone = details.TimeZone;
            location.SyncStatus = Location.SYNC_STATUS_SYNCHRONIZED;
            OrmLocation.Save(location);
            OrmLocationAddress.DeleteByLocation(location);
            foreach (LocationAddressJSON jsonAddress in jsonLocation.Addresses)
            {
                LocationAddress address = new LocationAddress();
                address.LocationAddressID = jsonAddress.LocationAddressID;
                address.LocationID = location.LocationID;
                address.StreetAddress1 = jsonAddress.StreetAddress1;
                address.StreetAddress2 = jsonAddress.StreetAddress2;
                address.City = jsonAddress.City;
                address.PostCode = jsonAddress.PostCode;
                address.State = jsonAddress.State;
                address.Country = jsonAddress.Country;
                OrmLocationAddress.Save(address);
            }
            foreach (LocationTypePropertyValueJSON jsonValue in jsonLocation.LocationTypeDetails)
            {
                LocationTypePropertyValue value = new LocationTypePropertyValue();
                value.LocationTypePropertyValueID = jsonValue.LocationTypePropertyValueID;
                value.LocationTypePropertyID = jsonValue.LocationTypePropertyID;
                value.LocationID = location.LocationID;
                value.LocationPropertyVal = jsonValue.LocationPropertyVal;
                value.ModifiedBy = jsonValue.ModifiedBy;
                value.LastModified = jsonValue.LastModified;
                OrmLocationTypePropertyValue.Save(value);
            }
            return location;
        }

        /// <summary>
        /// The search hits for a text, of any location type.
        /// </summary>
        public static List<LocationSearchJSON> FetchSummaryLocationAsync(string text)
        {
            return FetchSummaryLocationAsync(text, null);
        }

        /// <summary>
        /// The search hits for a text, only of the named location type (such as "Hotel") unless the
        /// type is null. The hits are not stored.
        /// </summary>
        public static List<LocationSearchJSON> FetchSummaryLocationAsync(string text, string locationType)
        {
            string path = "/v1.0/Locations/Search?Text=" + Uri.EscapeDataString(text);
            if (locationType != null)
            {
                path += "&LocationType=" + Uri.EscapeDataString(locationType);
            }
            return JsonConvert.DeserializeObject<List<LocationSearchJSON>>(Call(HttpMethod.Get, path, null));
        }

        /// <summary>
        /// Stores every location type with the properties it defines.
        /// </summary>
        public static void FetchLocationTypesAsync()
        {
            string content = Call(HttpMethod.Get, "/v1.0/Data/Locations/LocationTypes", null);
            foreach (LocationTypeJSON jsonType in JsonConvert.DeserializeObject<List<LocationTypeJSON>>(content))
            {
                LocationType locationType = new LocationType();
                locationType.LocationTypeID = jsonType.LocationTypeID;
                locationType.DataLocationTypeID = jsonType.DataLocationTypeID;
                locationType.CustomerID = jsonType.CustomerID;
                locationType.LocationTypeName = jsonType.LocationTypeName;
                locationType.LocationTypeDescription = jsonType.LocationTypeDescription;
                locationType.ModifiedBy = jsonType.ModifiedBy;
                locationType.LastModified = jsonType.LastModified;
                OrmLocationType.Save(locationType);
                if (jsonType.LocationTypeProperties == null)
                {
                    continue;
                }
                foreach (LocationTypePropertyJSON jsonProperty in jsonType.LocationTypeProperties)
                {
                    LocationTypeProperty property = new LocationTypeProperty();
                    property.LocationTypePropertyID = jsonProperty.LocationTypePropertyID;
                    property.LocationTypeID = jsonProperty.LocationTypeID;
                    property.DataLocationTypePropertyID = jsonProperty.DataLocationTypePropertyID;
                    property.PropertyName = jsonProperty.PropertyName;
                    property.DefaultValue = jsonProperty.DefaultValue;
                    property.ModifiedBy = jsonProperty.ModifiedBy;
                    property.LastModified = jsonProperty.LastModified;
                    OrmLocationTypeProperty.Save(property);
                }
            }
        }

        /// <summary>
        /// Stores the airport's location and an Airport row linking the code to it, so
        /// OrmAirport.Get(code) finds it afterwards.
        /// </summary>
        public static void FetchAirportAsync(string code)
        {
            string content = Call(HttpMethod.Get, "/v1.0/Data/Travel/Flight/Airports/" + code, null);
            Location location = ProcessLocationJSON(JsonConvert.DeserializeObject<LocationJSON>(content));
            Airport airport = new Airport();
            airport.AirportCode = code;
            airport.LocationID = location.LocationID;
            OrmAirport.Save(airport);
        }

        /// <summary>
        /// Posts a location the traveller added and stores the server's copy, which carries the
        /// LocationID the server gave it. Returns the stored location.
        /// </summary>
        public static Location UploadLocation(Location location)
        {
            LocationJSON jsonLocation = new LocationJSON();
            jsonLocation.LocationDetails.LocationGUID = location.LocationGUID;
            jsonLocation.LocationDetails.LocationTypeID = location.LocationTypeID;
            jsonLocation.LocationDetails.CustomerID = location.CustomerID;
            jsonLocation.LocationDetails.Place = location.Place;
            jsonLocation.LocationDetails.City = location.City;
            jsonLocation.LocationDetails.County = location.County;
            jsonLocation.LocationDetails.State = location.State;
            jsonLocation.LocationDetails.Country = location.Country;
            jsonLocation.LocationDetails.Latitude = location.Latitude;
            jsonLocation.LocationDetails.Longitude = location.Longitude;
            jsonLocation.LocationDetails.TimeZone = location.TimeZone;
            string content = Call(HttpMethod.Post, "/v1.0/Locations", JsonConvert.SerializeObject(jsonLocation));
            return ProcessLocationJSON(JsonConvert.DeserializeObject<LocationJSON>(content));
        }

        /// <summary>
        /// The reply body of one call; any failure throws.
        /// </summary>
        private static string Call(HttpMethod method, string path, string json)
        {
            return ServiceCall.Read(method, path, json, "Cannot retrieve location data");
        }
    }
}

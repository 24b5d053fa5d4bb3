/*
 * Lets the user pick a time zone, location type or travel type, and turns looked-up flights into
 * trip legs. The three picker activities share one layout: a ListView fed by an adapter and a
 * toolbar search box that passes its text to the adapter's filter. A tap returns the chosen
 * identifier through SetResult and closes the picker. The two flight activities resolve each
 * flight's departure and arrival airport codes to stored Location records, fetching an airport
 * when it is not stored yet. They convert the scheduled local times to UTC with each Location's
 * time zone, save a TripLeg with airline-code and flight-number properties, and open
 * ActivityTripSegment with the trip and leg GUIDs.
 */
using Android.App;
using Android.OS;
using Android.Widget;
using com.welvelor;
using Com.WelveLor;
using System;
using System.Collections.Generic;
using Stream = System.IO.Stream;
using StreamReader = System.IO.StreamReader;
using File = System.IO.File;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Text;
using SQLite;
using Android.Content;
using System.Linq;
using Android.Views;
using Android.Runtime;
using Android.Support.V7.App;
using com.welvelor.data;
using NodaTime.TimeZones.Cldr;
using Android.Content.PM;
using com.welvelor.voyage;
using Android.Support.V7.Widget;

namespace Voyage
{
    /// <summary>
    /// Picker over the zones from TimeZoneProcessor.WindowsTimeZones; the tapped zone's WindowsId
    /// goes back to the caller as the "TimeZone" extra.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", 
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class ActivityTimeZone : AppCompatActivity
    {
        private DataHolder dataHolder;
        private ListView TimeZoneListView;
        private List<MapZone> TimeZoneList;
        private AdapterTimeZone adapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = "PELRAVEL Travel - Location Types";
            // Shared instance; the click handler reads its Preferences.
            dataHolder = DataHolder.getInstance();
            SetContentView(Resource.Layout.PickerString);
            TimeZoneListView = FindViewById<ListView>(Resource.Id.list);
            TimeZoneListView.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(OnListItemClick);
            // A failure while loading the zones is only written to the console; the list is then
            // left without an adapter, and the toolbar setup after the block still runs.
            try
            {
                var windowsTimeZones = TimeZoneProcessor.WindowsTimeZones();
                // Only the dictionary's values are listed, in its enumeration order; the keys are
                // dropped.
                var TimeZoneList = new List<MapZone>(windowsTimeZones.Values);
                adapter = new AdapterTimeZone(this, TimeZoneList);
                TimeZoneListView.Adapter = adapter;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.ToolBar);
            // The menu is inflated onto the toolbar itself, which is what gives FindItem below an
            // action_search item to find.
            toolbar.InflateMenu(Resource.Menu.picker_menu);
            toolbar.MenuItemClick += (sender, e) =>
            {
            };
            var searchItem = toolbar.Menu.FindItem(Resource.Id.action_search);
            // ActionView is a bridged Java object, so JavaCast is used to reach it as the
            // support-library SearchView.
            var searchView = searchItem.ActionView.JavaCast<Android.Support.V7.Widget.SearchView>();
            searchView.QueryTextChange += (s, e) =>
            {
                // Each text change re-filters with the whole current query, not just the last
                // character typed.
                adapter.Filter.InvokeFilter(e.NewText);
            };
        }

        /// <summary>
        /// Nothing is inflated here; the visible menu comes from the toolbar set up in OnCreate.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {

            return true;
        }

        protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            string UID = dataHolder.Preferences.GetString("Server", null);
            // The row comes back from the list as the object at the tapped position and is
            // converted to MapZone through Cast.
            var tz = TimeZoneListView
                .GetItemAtPosition(e.Position)
                .Cast<MapZone>();
            // The intent is only used as result data for SetResult. It is never started, so its
            // target class does not open anything.
            Intent intent = new Intent(this, typeof(ActivityTripSegment));

            intent.PutExtra("TimeZone", tz.WindowsId);

            // The result is set before Finish so the calling activity's result callback receives
            // the extra.
            SetResult(Result.Ok, intent);
            Finish();
        }
    }

    /// <summary>
    /// Same layout, search and return flow as the time-zone picker. The rows are all LocationType
    /// records from OrmLocationType, and the result carries "LocationTypeID".
    /// </summary>
    [Activity(Theme = "@style/AppTheme", 
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class ActivityLocationTypes : AppCompatActivity
    {
        private DataHolder dataHolder;
        private ListView LocationTypeListView;
        private List<LocationType> LocationTypeList;
        private LocationTypeAdapter adapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = "PELRAVEL Travel - Location Types";
            dataHolder = DataHolder.getInstance();
            SetContentView(Resource.Layout.PickerString);
            LocationTypeListView = FindViewById<ListView>(Resource.Id.list);
            LocationTypeListView.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(OnListItemClick);
            try
            {
                // Read from the local store each time the activity is created, so the list
                // reflects the current table.
                LocationTypeList = OrmLocationType.GetAll();
                adapter = new LocationTypeAdapter(this, LocationTypeList);
                LocationTypeListView.Adapter = adapter;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.ToolBar);
            toolbar.InflateMenu(Resource.Menu.picker_menu);
            toolbar.MenuItemClick += (sender, e) =>
            {
            };
            var searchItem = toolbar.Menu.FindItem(Resource.Id.action_search);
            var searchView = searchItem.ActionView.JavaCast<Android.Support.V7.Widget.SearchView>();
            searchView.QueryTextChange += (s, e) =>
            {
                adapter.Filter.InvokeFilter(e.NewText);
            };
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {

            return true;
        }

        protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            string UID = dataHolder.Preferences.GetString("Server", null);
            LocationType lt = LocationTypeListView
                .GetItemAtPosition(e.Position)
                .Cast<LocationType>();
            Intent intent = new Intent(this, typeof(ActivityTripSegment));

            // The caller reads the chosen type under this key.
            intent.PutExtra("LocationTypeID", lt.LocationTypeID);

            SetResult(Result.Ok, intent);
            Finish();
        }
    }

    /// <summary>
    /// Same picker flow, except the rows come from DataHolder's in-memory TravelTypeDictionary
    /// rather than from a database query.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", 
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class ActivityTravelTypes : AppCompatActivity
    {
        private DataHolder dataHolder;
        private ListView travelTypeListView;
        private List<TravelType> travelTypeList;
        private TravelTypeAdapter adapter;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = "PELRAVEL Travel - Travel Types";
            dataHolder = DataHolder.getInstance();
            SetContentView(Resource.Layout.PickerString);
            travelTypeListView = FindViewById<ListView>(Resource.Id.list);
            travelTypeListView.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(OnListItemClick);
            try {
                // Building a new List gives the adapter its own collection of the dictionary's
                // values instead of the live value view.
                travelTypeList = new List<TravelType>(dataHolder.TravelTypeDictionary.Values);
                adapter = new TravelTypeAdapter(this, travelTypeList);
                travelTypeListView.Adapter = adapter;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.ToolBar);
            toolbar.InflateMenu(Resource.Menu.picker_menu);
            toolbar.MenuItemClick += (sender, e) =>
            {
            };
            var searchItem = toolbar.Menu.FindItem(Resource.Id.action_search);
            var searchView = searchItem.ActionView.JavaCast<Android.Support.V7.Widget.SearchView>();
            searchView.QueryTextChange += (s, e) =>
            {
                adapter.Filter.InvokeFilter(e.NewText);
            };
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {

            return true;
        }

        protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            string UID = dataHolder.Preferences.GetString("Server", null);
            TravelType lt = travelTypeListView.GetItemAtPosition(e.Position)
                .Cast<TravelType>();
            Intent intent = new Intent(this, typeof(ActivityTripSegment));

            // Returned under "TravelTypeID" for the caller's result handler.
            intent.PutExtra("TravelTypeID", lt.TravelTypeID);

            SetResult(Result.Ok, intent);
            Finish();
        }
    }

    /// <summary>
    /// Lists every segment found for a flight number, airline code and date, and caches a Location
    /// for each airport code they touch. A tap saves the chosen segment as a leg of the current
    /// trip.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", 
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class ActivityFlightSegments : AppCompatActivity
    {
        private DataHolder dataHolder;
        private ListView flightInfoListView;
        private List<FlightInfo> flightInfoList;
        private FlightInfoAdapter adapter;
        /// <summary>
        /// Maps an airport code to its Location. It is filled in OnCreate and read by
        /// OnListItemClick and SaveTripLeg; a code absent here blocks saving that flight.
        /// </summary>
        public Dictionary<string, Location> AirportDictionary { get; set; }
        private string tripGUID;
        /// <summary>
        /// Loaded from the "TripGUID" extra and used for the new leg's TripID and TripGUID.
        /// </summary>
        private Trip trip;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = "PELRAVEL Travel - Multple Segments";
            dataHolder = DataHolder.getInstance();
            AirportDictionary = new Dictionary<string, Location>();
            SetContentView(Resource.Layout.FlightSegments);
            flightInfoListView = FindViewById<ListView>(Resource.Id.flightSegmentList);
            flightInfoListView.ItemClick += new EventHandler<AdapterView.ItemClickEventArgs>(OnListItemClick);

            string flightNumber = Intent.GetStringExtra("FlightNumber");
            string airlineCode = Intent.GetStringExtra("AirlineCode");
            // Convert.ToDateTime parses with the current culture and returns DateTime.MinValue
            // when the extra is missing.
            DateTime date = Convert.ToDateTime(Intent.GetStringExtra("Date"));
            tripGUID = Intent.GetStringExtra("TripGUID");
            trip = OrmTrip.Get(tripGUID);
            try
            {
                // The returned list is bound straight to the adapter, so the rows exist before the
                // airport loop runs.
                flightInfoList = FlightInfoProcessor.FetchFlightInfoAsync(date, flightNumber, airlineCode);
                adapter = new FlightInfoAdapter(this, flightInfoList);
                flightInfoListView.Adapter = adapter;

                // Both endpoints of every segment are resolved. A code seen earlier is skipped by
                // ContainsKey, for example when leg one's arrival airport is leg two's departure.
                foreach (var info in flightInfoList) {
                    if (!AirportDictionary.ContainsKey(info.DepartureAirport))
                    {
                        var airport = OrmAirport.Get(info.DepartureAirport);
                        // When the airport is not stored, it is fetched and then read from the
                        // store again; the second read only succeeds if the fetch has stored the
                        // row.
                        if (airport == null)
                        {
                            LocationProcessor.FetchAirportAsync(info.DepartureAirport);
                            airport = OrmAirport.Get(info.DepartureAirport);
                        }
                        // If the airport is still null, this dereference throws. The catch below
                        // then ends the whole loop, and every code not yet added stays out of the
                        // dictionary.
                        var location = OrmLocation.Get(airport.LocationID);
                        // Keyed by the stored AirportCode while the ContainsKey check uses the
                        // flight's code, so both spellings must match for later lookups to
                        // succeed.
                        AirportDictionary.Add(airport.AirportCode, location);
                    }
                    if (!AirportDictionary.ContainsKey(info.ArrivalAirport))
                    {
                        var airport = OrmAirport.Get(info.ArrivalAirport);
                        if (airport == null)
                        {
                            LocationProcessor.FetchAirportAsync(info.ArrivalAirport);
                            airport = OrmAirport.Get(info.ArrivalAirport);
                        }                        
                        var location = OrmLocation.Get(airport.LocationID);
                        AirportDictionary.Add(airport.AirportCode, location);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }

        protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var flightInfo = flightInfoListView
                .GetItemAtPosition(e.Position)
                .Cast<FlightInfo>();
            // An airport that could not be loaded in OnCreate leaves the flight without a place
            // to save it at.
            if (!AirportDictionary.ContainsKey(flightInfo.DepartureAirport) || !AirportDictionary.ContainsKey(flightInfo.ArrivalAirport))
            {
                Toast.MakeText(this, "Could not fetch the flight's airports. Make sure you have an internet connection", ToastLength.Short).Show();
                return;
            }
            // Create a TripLeg from the FlightInfo
            TripLeg tripLeg = SaveTripLeg(flightInfo);
            // Unlike the pickers, this opens ActivityTripSegment on the new leg directly and
            // closes itself instead of returning a result.
            Intent intent = new Intent(this, typeof(ActivityTripSegment));

            intent.PutExtra("TripGUID", trip.TripGUID);
            intent.PutExtra("TripLegGUID", tripLeg.TripLegGUID);
            StartActivity(intent);
            Finish();
        }

        /// <summary>
        /// Builds, stores and returns a TripLeg for one segment, plus its two properties. It needs
        /// both airports in AirportDictionary and trip loaded, otherwise the lookups below throw.
        /// </summary>
        protected TripLeg SaveTripLeg(FlightInfo flightInfo)
        {
            // Compute the times
            TripLeg leg = new TripLeg();
            // The travel type is looked up by its name.
            TravelType travelType = OrmTravelType.Get("Commercial Flight");
            Location departLocation = AirportDictionary[flightInfo.DepartureAirport];
            Location arriveLocation = AirportDictionary[flightInfo.ArrivalAirport];

            DateTime departDate = flightInfo.ScheduledDepartureDate;
            DateTime arriveDate = flightInfo.ScheduledArrivalDate;
            // Scheduled times are taken as local to each airport and converted through that
            // Location's Windows zone id. For example, 10:00 at a UTC+2 location becomes 08:00
            // UTC.
            DateTime arriveDateUTC = TimeZoneProcessor.LocalWindowsToUTC(arriveDate, arriveLocation.TimeZone);
            DateTime departDateUTC = TimeZoneProcessor.LocalWindowsToUTC(departDate, departLocation.TimeZone);

            // Local and UTC times are both kept, so the leg can show airport-local times and still
            // be ordered on a single clock.
            leg.ArrivalDate = arriveDate;
            leg.ArrivalDateUTC = arriveDateUTC;
            leg.ArrivalLocationID = arriveLocation.LocationID;
            leg.DepartureDate = departDate;
            leg.DepartureDateUTC = departDateUTC;
            leg.DepartureLocationID = departLocation.LocationID;
            leg.LastModified = DateTime.UtcNow;
            leg.ModifiedBy = -1;
            leg.TripID = trip.TripID;
            leg.TripGUID = trip.TripGUID;
            leg.TravelTypeID = travelType.TravelTypeID;

            // The leg is stored before its properties, which link back to it through
            // leg.TripLegGUID.
            OrmTripLeg.Save(leg);

            trip.RecalculateDates();

            // Save properties
            if (flightInfo != null)
            {
                // Each leg gets two key/value rows, "Airline Code" and "Flight Number", taken from
                // the flight info.
                TripLegProperty property = null;
                // Airline code
                property = new TripLegProperty();
                property.TripLegGUID = leg.TripLegGUID;
                property.Key = "Airline Code";
                property.Value = flightInfo.AirlineCode;
                OrmTripLegProperty.Save(property);

                // Flight number
                property = new TripLegProperty();
                property.TripLegGUID = leg.TripLegGUID;
                property.Key = "Flight Number";
                property.Value = flightInfo.FlightNumber;
                OrmTripLegProperty.Save(property);
            }

            return leg;
        }
    }


    /// <summary>
    /// Shows one stored flight's airports and scheduled times. The save action turns the flight
    /// into a trip leg and opens it in ActivityTripSegment.
    /// </summary>
    [Activity(Label = "Voyage - Flight", Theme = "@style/AppTheme", 
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class ActivityFlightSegment : AppCompatActivity
    {
        protected DataHolder dataHolder;
        protected Trip trip;
        protected TripLeg tripLeg;
        /// <summary>
        /// Loaded from the "FlightInfoID" extra; with no matching record the screen shows no flight
        /// details.
        /// </summary>
        protected FlightInfo flightInfo;

        // Outer Views
        protected TextView textEditFlightDepartureDate;
        protected TextView textEditFlightDepartureAirport;
        protected TextView textEditFlightArrivalDate;
        protected TextView textEditFlightArrivalAirport;

        /// <summary>
        /// Set in OnCreate and read by SaveSegment; they remain null or default when no flight info
        /// was found.
        /// </summary>
        protected Location departureLocation;
        protected DateTime departureDate;
        protected Location arrivalLocation;
        protected DateTime arrivalDate;
        
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = "PELRAVEL Travel - Flight";
            dataHolder = DataHolder.getInstance();
            SetContentView(Resource.Layout.FlightSegment);
            string tripGUID = Intent.GetStringExtra("TripGUID");
            trip = OrmTrip.Get(tripGUID);
            // -1 is the fallback when the extra is absent.
            int flightInfoID = Intent.GetIntExtra("FlightInfoID", -1);

            textEditFlightDepartureAirport = FindViewById<TextView>(Resource.Id.TextEditFlightDepartureAirport);
            textEditFlightDepartureDate = FindViewById<TextView>(Resource.Id.TextEditFlightDepartureDate);
            textEditFlightArrivalAirport = FindViewById<TextView>(Resource.Id.TextEditFlightArrivalAirport);
            textEditFlightArrivalDate = FindViewById<TextView>(Resource.Id.TextEditFlightArrivalDate);

            flightInfo = OrmFlightInfo.Get(flightInfoID);
            // Without flight info the views keep their layout text and the location fields stay
            // null.
            if (flightInfo != null)
            {
                Airport departureAirport = OrmAirport.Get(flightInfo.DepartureAirport);
                if (departureAirport == null)
                {
                    LocationProcessor.FetchAirportAsync(flightInfo.DepartureAirport);
                    departureAirport = OrmAirport.Get(flightInfo.DepartureAirport);
                }
                // The airport record only supplies the LocationID; the displayed place name and
                // the time zone come from the Location.
                departureLocation = OrmLocation.Get(departureAirport.LocationID);
                textEditFlightDepartureAirport.Text = departureLocation.Place;

                departureDate = flightInfo.ScheduledDepartureDate;
                // Short date and short time in the current culture, on two lines.
                textEditFlightDepartureDate.Text =
                    departureDate.ToString("d") + "\n" + departureDate.ToString("t");

                Airport arrivalAirport = OrmAirport.Get(flightInfo.ArrivalAirport);
                if (arrivalAirport == null)             
                {
                    LocationProcessor.FetchAirportAsync(flightInfo.ArrivalAirport);
                    arrivalAirport = OrmAirport.Get(flightInfo.ArrivalAirport);
                }
                arrivalLocation = OrmLocation.Get(arrivalAirport.LocationID);
                textEditFlightArrivalAirport.Text = arrivalLocation.Place;

                arrivalDate = flightInfo.ScheduledArrivalDate;
                textEditFlightArrivalDate.Text =
                    arrivalDate.ToString("d") + "\n" + arrivalDate.ToString("t");
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Unlike the pickers, this activity uses the options menu, filled from action_bar, so
            // the save item appears there.
            MenuInflater.Inflate(Resource.Menu.action_bar, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Intent intent = new Intent();
            switch (item.ItemId)
            {
                // SaveSegment runs before the edit screen is started, which guarantees tripLeg is
                // set when its GUID is read below.
                case Resource.Id.action_save:
                    SetResult(Result.Ok, intent);
                    SaveSegment();
                    Intent editActivityIntent = new Intent(this, typeof(ActivityTripSegment));
                    editActivityIntent.PutExtra("TripGUID", trip.TripGUID);
                    editActivityIntent.PutExtra("TripLegGUID", tripLeg.TripLegGUID);
                    StartActivity(editActivityIntent);
                    Finish();
                    break;
            }
            // The base handler is called for every item, including after the save case has
            // finished the activity.
            return base.OnOptionsItemSelected(item);
        }

        private void SaveSegment()
        {
            // A new leg is created when none is held; otherwise the held leg is overwritten and
            // saved again.
            if (tripLeg == null)
            {
                tripLeg = new TripLeg();
            }

            // Create a TripLeg from the FlightInfo
            TravelType travelType = OrmTravelType.Get("Commercial Flight");
            // Same local-to-UTC conversion as SaveTripLeg, using the Locations resolved in
            // OnCreate.
            DateTime arriveDateUTC = TimeZoneProcessor.LocalWindowsToUTC(arrivalDate, arrivalLocation.TimeZone);
            DateTime departDateUTC = TimeZoneProcessor.LocalWindowsToUTC(departureDate, departureLocation.TimeZone);

            tripLeg.ArrivalDate = arrivalDate;
            tripLeg.ArrivalDateUTC = arriveDateUTC;
            tripLeg.ArrivalLocationID = arrivalLocation.LocationID;
            tripLeg.DepartureDate = departureDate;
            tripLeg.DepartureDateUTC = departDateUTC;
            tripLeg.DepartureLocationID = departureLocation.LocationID;
            tripLeg.LastModified = DateTime.UtcNow;
            tripLeg.ModifiedBy = -1;
            tripLeg.TripID = trip.TripID;
            tripLeg.TripGUID = trip.TripGUID;
            tripLeg.TravelTypeID = travelType.TravelTypeID;

            OrmTripLeg.Save(tripLeg);

            // Runs after the leg is stored, matching the order used in SaveTripLeg.
            trip.RecalculateDates();

            // Save properties
            if (flightInfo != null)
            {
                // The same two properties as in SaveTripLeg, keyed to this leg's GUID.
                TripLegProperty property = null;
                // Airline code
                property = new TripLegProperty();
                property.TripLegGUID = tripLeg.TripLegGUID;
                property.Key = "Airline Code";
                property.Value = flightInfo.AirlineCode;
                OrmTripLegProperty.Save(property);

                // Flight number
                property = new TripLegProperty();
                property.TripLegGUID = tripLeg.TripLegGUID;
                property.Key = "Flight Number";
                property.Value = flightInfo.FlightNumber;
                OrmTripLegProperty.Save(property);
            }
        }
    }



}

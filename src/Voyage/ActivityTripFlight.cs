/*
 * Shows and edits a single flight leg of a trip. OnCreate reads the trip and leg GUIDs from the
 * intent, loads the trip, leg, airline and the leg's "Airline Code" and "Flight Number" properties
 * through the Orm classes, wires the views and fills them. The picker activities return through
 * OnActivityResult, and the date and time fragments call back into lambdas; all of them write the
 * shared fields (airline, dates, locations) that SaveTripSegment later persists. Confirm and
 * Arrive actions run on a worker task and post their results back to the UI thread. Delete needs a
 * user confirmation and an Internet connection, while Save writes the leg and its two properties
 * and then opens the trip screen.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using NodaTime;

using Xamarin.Essentials;
using Com.Welvelor.UI;


using com.welvelor.data;

using com.welvelor.UI.Trip;
using NodaTime.TimeZones;

namespace Voyage
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ActivityTripFlight : AppCompatActivity
    {
        /// <summary>
        /// Process-wide holder taken from getInstance in OnCreate; its TravellerSettings decide
        /// whether action buttons appear, and its Preferences are read before deleting.
        /// </summary>
        protected Com.WelveLor.DataHolder dataHolder;

        /// <summary>
        /// Both GUIDs come from intent extras; TripLegGUID is null when the caller did not pass
        /// one, and then no leg is loaded.
        /// </summary>
        protected string TripGUID;
        protected string TripLegGUID;

        protected Trip trip;
        protected TripLeg tripLeg;

        /// <summary>
        /// Loaded in OnCreate from the stored airline code and replaced in OnActivityResult;
        /// SaveTripSegment writes its IATACode back into propertyAirlineCode.
        /// </summary>
        protected Airline airline;
        protected TripLegProperty propertyAirlineCode;
        protected TripLegProperty propertyFlightNumber;
        /// <summary>
        /// Placeholder until DisplayTripLeg copies the leg's value; the pickers rebuild it one part
        /// at a time, so its current date or time survives whichever part the user does not change.
        /// </summary>
        protected DateTime departureDate = DateTime.UtcNow;
        protected DateTime arrivalDate = DateTime.UtcNow;
        /// <summary>
        /// Null until DisplayTripLeg or a lookup result sets them; the map buttons check for null,
        /// and SaveTripSegment reads their TimeZone and LocationID.
        /// </summary>
        protected com.welvelor.data.Location departureLocation;
        protected com.welvelor.data.Location arrivalLocation;

        // UI items
        protected ImageButton ImageButtonDepartureMap;
        protected ImageButton ImageButtonArrivalMap;
        protected TextView TextViewAirline;
        protected EditText EditTextFlightNumber;
        protected TextView TextViewDepartureLocation;
        protected TextView TextViewDepartureDate;
        protected TextView TextViewArrivalLocation;
        protected TextView TextViewArrivalDate;
        protected TextView TextViewActions;
        protected Button TripSegmentButtonConfirm;
        protected Button TripSegmentButtonArrive;

        public List<SegmentPart> TripSegmentPartList;
        public List<object> TripSegmentList;

        /// <summary>
        /// Data is loaded before any view is wired, so DisplayTripLeg at the end can fill every
        /// field from the loaded records.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = "PELRAVEL Travel - Flight Segment";

            dataHolder = Com.WelveLor.DataHolder.getInstance();

            SetContentView(Resource.Layout.trip_segment_flight);

            TripGUID = this.Intent.GetStringExtra("TripGUID");
            // The trip is needed later by SaveTripSegment for TripGUID and TripID, and by the save
            // menu item to reopen the trip screen.
            trip = OrmTrip.Get(TripGUID);

            TripLegGUID = this.Intent.GetStringExtra("TripLegGUID");
            if (TripLegGUID != null)
            {
                tripLeg = OrmTripLeg.Get(TripLegGUID);
            }

            // Both properties are looked up by the leg's GUID and a fixed property name; the
            // airline record is resolved from the stored code value, not from a separate ID.
            propertyAirlineCode = OrmTripLegProperty.Get(tripLeg.TripLegGUID, "Airline Code");
            airline = OrmAirline.GetByAirlineCode(propertyAirlineCode.Value);
            
            propertyFlightNumber = OrmTripLegProperty.Get(tripLeg.TripLegGUID, "Flight Number");
 

            // Get a reference to the UI components
            ImageButtonDepartureMap = FindViewById<ImageButton>(Resource.Id.trip_segment_flight_departure_airport_location);
            // Each picker field gets both a Click and a FocusChange handler; the focus handlers
            // forward to the click handlers only when the field has gained focus.
            ImageButtonDepartureMap.Click += ImageButtonDepartureMap_OnClick;
            ImageButtonArrivalMap= FindViewById<ImageButton>(Resource.Id.trip_segment_flight_arrival_airport_location);
            ImageButtonArrivalMap.Click += ImageButtonArrivalMap_OnClick;
            TextViewAirline = FindViewById<TextView>(Resource.Id.trip_segment_flight_airline_value);
            TextViewAirline.Click += AirlineSelect_OnClick;
            TextViewAirline.FocusChange += AirlineSelect_Focus;
            EditTextFlightNumber = FindViewById<EditText>(Resource.Id.trip_segment_flight_number_value);
            TextViewDepartureLocation = FindViewById<TextView>(Resource.Id.trip_segment_flight_airport_start_value);
            TextViewDepartureLocation.Click += DepartureLocationSelect_OnClick;
            TextViewDepartureLocation.FocusChange += DepartureLocationSelect_Focus;
            TextViewDepartureDate = FindViewById<TextView>(Resource.Id.trip_segment_flight_date_start_value);
            TextViewDepartureDate.Click += DepartureDateSelect_OnClick;
            TextViewDepartureDate.FocusChange += DepartureDateSelect_Focus;
            TextViewArrivalLocation = FindViewById<TextView>(Resource.Id.trip_segment_flight_airport_end_value);
            TextViewArrivalLocation.Click += ArrivalLocationSelect_OnClick;
            TextViewArrivalLocation.FocusChange += ArrivalLocationSelect_Focus;
            TextViewArrivalDate = FindViewById<TextView>(Resource.Id.trip_segment_flight_date_end_value);
            TextViewArrivalDate.Click += ArrivalDateSelect_OnClick;
            TextViewArrivalDate.FocusChange += ArrivalDateSelect_Focus;
            TextViewActions = FindViewById<TextView>(Resource.Id.trip_segment_actions_label);
            TripSegmentButtonConfirm = FindViewById<Button>(Resource.Id.trip_segment_action_button_confirm);
            TripSegmentButtonConfirm.Click += ButtonConfirm_OnClick;
            TripSegmentButtonArrive = FindViewById<Button>(Resource.Id.trip_segment_action_button_arrive);
            TripSegmentButtonArrive.Click += ButtonArrive_OnClick;

            // The fields are filled only for an existing leg; otherwise they keep their layout
            // defaults.
            if (tripLeg != null)
            {
                DisplayTripLeg();
            }
        }

        /// <summary>
        /// Fills every field from the loaded leg, properties and locations, then shows or hides the
        /// action buttons. The airline text is "(" + IATA code + ")" + name with no space between
        /// them. Dates use the "D" long-date and "t" short-time patterns of the current culture.
        /// </summary>
        private void DisplayTripLeg()
        {
            TextViewAirline.Text = "(" + airline.IATACode + ")" + airline.Name;
            EditTextFlightNumber.Text = propertyFlightNumber.Value;
  
            // The leg's local departure time is copied into the field so that later picker edits
            // start from it rather than from the default.
            departureDate = tripLeg.DepartureDate.Value;
            TextViewDepartureDate.Text = departureDate.ToString("D")
                    + " "
                    + tripLeg.DepartureDate.Value.ToString("t");
            // The location is fetched by the leg's ID and shown as "Place, City, Country"; the
            // same format is used when a lookup result arrives.
            departureLocation = OrmLocation.Get(tripLeg.DepartureLocationID);
            TextViewDepartureLocation.Text = departureLocation.Place + ", " + departureLocation.City + ", " + departureLocation.Country;

            arrivalDate = tripLeg.ArrivalDate.Value;
            TextViewArrivalDate.Text = arrivalDate.ToString("D")
                + " "
                + arrivalDate.ToString("t");
            arrivalLocation = OrmLocation.Get(tripLeg.ArrivalLocationID);
            TextViewArrivalLocation.Text = arrivalLocation.Place + ", " + arrivalLocation.City + ", " + arrivalLocation.Country;
           
           
            // configure action buttons
            if (dataHolder.TravellerSettings != null
                && dataHolder.TravellerSettings.TravelTrackingType == "Active")
            {
                TextViewActions.Visibility = ViewStates.Visible;
                // The two checks are independent, so a leg can show Confirm without Arrive, Arrive
                // without Confirm, both or neither.
                if (tripLeg.ConfirmedStatus == "Confirmed")
                {
                    TripSegmentButtonConfirm.Visibility = ViewStates.Invisible;
                }
                else
                {
                    TripSegmentButtonConfirm.Text = "Confirm Departure";
                    TripSegmentButtonConfirm.Visibility = ViewStates.Visible;
                }

                if (tripLeg.TripLegStatus == "Arrived")
                {
                    TripSegmentButtonArrive.Visibility = ViewStates.Invisible;
                }
                else
                {
                    TripSegmentButtonArrive.Text = "Confirm Arrival";
                    TripSegmentButtonArrive.Visibility = ViewStates.Visible;
                }
            }
            else
            {
                TextViewActions.Visibility = ViewStates.Invisible;
                TripSegmentButtonConfirm.Visibility = ViewStates.Invisible;
                TripSegmentButtonArrive.Visibility = ViewStates.Invisible;
            }
        }

        /// <summary>
        /// Opens the departure airport in whatever app handles geo URIs, and otherwise reports the
        /// problem in a toast.
        /// </summary>
        private void ImageButtonDepartureMap_OnClick(object sender, EventArgs eventArgs)
        {
            // Missing coordinates are detected as null or empty strings; a non-numeric value would
            // still pass this check.
            if (departureLocation == null
                || departureLocation.Latitude == ""
                || departureLocation.Longitude == "")
            {
                RunOnUiThread(() =>
                {
                    Toast.MakeText(this,
                        "Departure airport location or coordinates are missing. Make sure you have a valid location.",
                        ToastLength.Short).Show();
                });
                return;
            }

            try
            {
                // Builds a URI of the form "geo:lat,lng?q=lat,lng(label)"; for example lat "1.5",
                // lng "2.5" and place "X" give "geo:1.5,2.5?q=1.5,2.5(X)", so the map drops a pin
                // labelled with the place name.
                var geoUri = Android.Net.Uri.Parse("geo:" + departureLocation.Latitude + "," + departureLocation.Longitude
                    + "?q=" + departureLocation.Latitude + "," + departureLocation.Longitude + "(" + departureLocation.Place + ")");
                var intent = new Intent(Intent.ActionView, geoUri);
                // StartActivity throws when no installed app handles the geo intent; the catch
                // below turns that into a toast.
                StartActivity(intent);
            }
            catch (Exception e)
            {
                RunOnUiThread(() =>
                {
                    Toast.MakeText(this,
                        "Cannot open the departure airport.",
                        ToastLength.Short).Show();
                });
            }
        }

        /// <summary>
        /// Mirrors the departure handler but uses arrivalLocation and its own messages.
        /// </summary>
        private void ImageButtonArrivalMap_OnClick(object sender, EventArgs eventArgs)
        {
            if (arrivalLocation == null
                || arrivalLocation.Latitude == ""
                || arrivalLocation.Longitude == "")
            {
                RunOnUiThread(() =>
                {
                    Toast.MakeText(this,
                        "Arrival airport location or coordinates are missing. Make sure you have a valid location.",
                        ToastLength.Short).Show();
                });
                return;
            }

            try
            {
                var geoUri = Android.Net.Uri.Parse("geo:" + arrivalLocation.Latitude + "," + arrivalLocation.Longitude
                    + "?q=" + arrivalLocation.Latitude + "," + arrivalLocation.Longitude + "(" + arrivalLocation.Place + ")");
                var intent = new Intent(Intent.ActionView, geoUri);
                StartActivity(intent);
            }
            catch (Exception e)
            {
                RunOnUiThread(() =>
                {
                    Toast.MakeText(this,
                        "Cannot open the arrival airport.",
                        ToastLength.Short).Show();
                });
            }
        }

        /// <summary>
        /// Request code 0 is also used by both location lookups, so OnActivityResult tells the
        /// results apart by their extras, not by this code.
        /// </summary>
        private void AirlineSelect_OnClick(Object sender, EventArgs eventArgs)
        {
            var activityIntent = new Intent(Application.Context, typeof(ActivityAirline));
            this.StartActivityForResult(activityIntent, 0);
        }
        /// <summary>
        /// Focus and click both start the picker; focus only when the field gains it, not when it
        /// loses it.
        /// </summary>
        private void AirlineSelect_Focus(Object sender, EventArgs eventArgs)
        {
            // Focus change fires both when the field gains focus and when it loses it; checking
            // HasFocus keeps the loss from reopening the picker.
            if (TextViewAirline.HasFocus)
            {
                AirlineSelect_OnClick(sender, eventArgs);
            }
        }

        /// <summary>
        /// "Start" marks this lookup as the departure end; OnActivityResult reads "Direction" back
        /// from the result intent and treats any other value as arrival.
        /// </summary>
        private void DepartureLocationSelect_OnClick(Object sender, EventArgs eventArgs)
        {
            var activityIntent = new Intent(Application.Context, typeof(ActivityLocationsLookup));
            activityIntent.PutExtra("Direction", "Start");
            activityIntent.PutExtra("LocationType", "Airport");
            this.StartActivityForResult(activityIntent, 0);
        }

        private void DepartureLocationSelect_Focus(Object sender, EventArgs eventArgs)
        {
            if (TextViewDepartureLocation.HasFocus)
            {
                DepartureLocationSelect_OnClick(sender, eventArgs);
            }
        }

        /// <summary>
        /// Shows a time picker and a date picker in the same call, and each callback replaces only
        /// its own part of departureDate. From 09:30, picking 14:05 gives 14:05:00 on the same day,
        /// and a later date pick keeps 14:05.
        /// </summary>
        private void DepartureDateSelect_OnClick(Object sender, EventArgs eventArgs)
        {
            com.welvelor.TimePickerFragment myTimeFragment = com.welvelor.TimePickerFragment.NewInstance(
                delegate (DateTime time)
                {
                    // Seconds are always zeroed here. The new DateTime has Kind Unspecified: it is
                    // a wall-clock time at the departure airport, which SaveTripSegment converts
                    // to UTC.
                    departureDate = new DateTime(departureDate.Year, departureDate.Month, departureDate.Day, time.Hour, time.Minute, 0);
                    TextViewDepartureDate.Text = departureDate.ToString("D") + " " + departureDate.ToString("t");

                });
            myTimeFragment.Show(this.FragmentManager, com.welvelor.TimePickerFragment.TAG);

            DatePickerFragment myDateFragment = Com.Welvelor.UI.DatePickerFragment.NewInstance(
                delegate (DateTime date)
                {
                    // Keeps the current hour and minute, so the result is the same whichever
                    // picker callback runs first.
                    departureDate = new DateTime(date.Year, date.Month, date.Day, departureDate.Hour, departureDate.Minute, 0);
                    TextViewDepartureDate.Text = departureDate.ToString("D") + " " + departureDate.ToString("t");
                });
            myDateFragment.Show(this.FragmentManager, DatePickerFragment.TAG);
        }

        private void DepartureDateSelect_Focus(Object sender, EventArgs eventArgs)
        {
            if (TextViewDepartureDate.HasFocus)
            {
                DepartureDateSelect_OnClick(sender, eventArgs);
            }
        }

        /// <summary>
        /// "End" marks this lookup as the arrival end, to be matched against "Direction" in
        /// OnActivityResult.
        /// </summary>
        private void ArrivalLocationSelect_OnClick(Object sender, EventArgs eventArgs)
        {
            var activityIntent = new Intent(Application.Context, typeof(ActivityLocationsLookup));
            activityIntent.PutExtra("Direction", "End");
            activityIntent.PutExtra("LocationType", "Airport");
            this.StartActivityForResult(activityIntent, 0);
        }

        private void ArrivalLocationSelect_Focus(Object sender, EventArgs eventArgs)
        {
            if (TextViewArrivalLocation.HasFocus)
            {
                ArrivalLocationSelect_OnClick(sender, eventArgs);
            }
        }

        /// <summary>
        /// Same two-picker flow as the departure field, applied to arrivalDate and the arrival text
        /// view.
        /// </summary>
        private void ArrivalDateSelect_OnClick(Object sender, EventArgs eventArgs)
        {
            com.welvelor.TimePickerFragment myTimeFragment = com.welvelor.TimePickerFragment.NewInstance(
                delegate (DateTime time)
                {
                    arrivalDate = new DateTime(arrivalDate.Year, arrivalDate.Month, arrivalDate.Day, time.Hour, time.Minute, 0);
                    TextViewArrivalDate.Text = arrivalDate.ToString("D") + " " + arrivalDate.ToString("t");

                });
            myTimeFragment.Show(this.FragmentManager, com.welvelor.TimePickerFragment.TAG);

            DatePickerFragment myDateFragment = Com.Welvelor.UI.DatePickerFragment.NewInstance(
                delegate (DateTime date)
                {
                    arrivalDate = new DateTime(date.Year, date.Month, date.Day, arrivalDate.Hour, arrivalDate.Minute, 0);
                    TextViewArrivalDate.Text = arrivalDate.ToString("D") + " " + arrivalDate.ToString("t");
                });
            myDateFragment.Show(this.FragmentManager, DatePickerFragment.TAG);
        }

        private void ArrivalDateSelect_Focus(Object sender, EventArgs eventArgs)
        {
            if (TextViewArrivalDate.HasFocus)
            {
                ArrivalDateSelect_OnClick(sender, eventArgs);
            }
        }

        /// <summary>
        /// ProcessAction runs on a thread-pool task so that it does not block the UI thread; all
        /// view changes afterwards are posted back with RunOnUiThread.
        /// </summary>
        private void ButtonConfirm_OnClick(object sender, EventArgs eventArgs)
        {
            Task.Run(() =>
            {
                ProcessTripLegAction("Confirm", "Departure confirmation");
            });
        }

        private void ButtonArrive_OnClick(object sender, EventArgs eventArgs)
        {
            Task.Run(() =>
            {
                ProcessTripLegAction("Arrive", "Arrival confirmation");
            });
        }

        /// <summary>
        /// Any exception from ProcessAction is caught and shown as "&lt;description&gt; failed.
        /// Please try again later."; on success only the button for the completed action is hidden.
        /// </summary>
        private async void ProcessTripLegAction(string action, string actionDescription)
        {
            try
            {
                // The in-memory tripLeg object is passed to the processor; the displayed status
                // text is not reloaded after the action.
                com.welvelor.voyage.TripLegProcessor.ProcessAction(tripLeg, action);

                this.RunOnUiThread(() =>
                {
                    // The button of the action just done is hidden, as DisplayTripLeg does for a
                    // leg loaded with that status.
                    if (action == "Confirm")
                    {
                        TripSegmentButtonConfirm.Visibility = ViewStates.Invisible;
                    }
                    else if (action == "Arrive")
                    {
                        TripSegmentButtonArrive.Visibility = ViewStates.Invisible;
                    }
                    Toast.MakeText(this, actionDescription + " successful", ToastLength.Short).Show();
                });
            }
            catch(Exception e)
            {
                this.RunOnUiThread(() =>
                {
                    Toast.MakeText(this, actionDescription + " failed. Please try again later.", ToastLength.Short).Show();
                });
            }
        }

        /// <summary>
        /// Handles results from the airline picker and both location lookups. Only Result.Ok is
        /// handled, and a cancelled picker leaves the fields unchanged.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if ((int)resultCode == (int)Result.Ok)
            {
                String iataCode = data.GetStringExtra("IATACode");
                // An airline is applied only when "IATACode" is present and non-empty, so a
                // location result, which has no such extra, does not touch the airline.
                if (iataCode != null && iataCode != "")
                {
                    airline = OrmAirline.GetByAirlineCode(iataCode);
                    TextViewAirline.Text = "(" + airline.IATACode + ")" + airline.Name;
                }

                // -1 is the default returned when "LocationID" is absent, so an airline result
                // skips this block.
                int locationId = data.GetIntExtra("LocationID", -1);
                string direction = data.GetStringExtra("Direction");
                // airports
                if (direction != null && locationId != -1)
                {
                    // Only the exact value "Start" updates the departure end; any other non-null
                    // direction updates the arrival end.
                    if (direction == "Start")
                    {
                        departureLocation = OrmLocation.Get(locationId);   
                        TextViewDepartureLocation.Text = departureLocation.Place + ", " + departureLocation.City + ", " + departureLocation.Country;
                    }
                    else
                    {
                        arrivalLocation = OrmLocation.Get(locationId);
                        TextViewArrivalLocation.Text = arrivalLocation.Place + ", " + arrivalLocation.City + ", " + arrivalLocation.Country;
                    }
                }
            }
        }

        /// <summary>
        /// Inflates the delete and save items; their selection is handled in OnOptionsItemSelected.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.trip_segment_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Intent result = new Intent();
            switch (item.ItemId)
            {
                // The delete runs only after the user taps "Yes". The screen is closed with
                // Result.Ok only when DeleteTripLeg returns true; on false the user has already
                // seen DeleteTripLeg's own alert, and the screen stays open.
                case Resource.Id.trip_segment_action_delete:
                    Android.Support.V7.App.AlertDialog.Builder alertDeleteSegment = null;
                    string server = dataHolder.Preferences.GetString("Server", null);
                    alertDeleteSegment = new Android.Support.V7.App.AlertDialog.Builder(this);
                    alertDeleteSegment.SetTitle("Delete Segment");
                    alertDeleteSegment.SetMessage("Are you sure you want to delete the trip segment?");
                    alertDeleteSegment.SetPositiveButton("Yes", (senderAlert, args) =>
                    {
                        try
                        {
                            bool deleted = DeleteTripLeg();
                            if (deleted)
                            {
                                // The TripsActivity intent is returned as result data to the
                                // caller; finishing this activity is what delivers it.
                                var myIntent = new Intent(this, typeof(TripsActivity));
                                SetResult(Result.Ok, myIntent);
                                this.Finish();
                            }
                        }
                        catch (Exception)
                        {

                        }

                    });
                    alertDeleteSegment.SetNegativeButton("No", (senderAlert, args) =>
                    {

                    });
                    alertDeleteSegment.Show();

                    break;
                // The result is set before saving, so the caller receives Ok even if
                // SaveTripSegment throws.
                case Resource.Id.trip_segment_action_save:
                    SetResult(Result.Ok, result);

                    SaveTripSegment();

                    // The trip screen is started with the trip's GUID under the "GUID" key; this
                    // activity is not finished here, so it remains on the back stack.
                    var iTrip = new Intent(this, typeof(ActivityTrip));
                    iTrip.PutExtra("GUID", this.trip.TripGUID);
                    this.StartActivity(iTrip);
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Returns true only after the processor has deleted the leg and the trip's dates were
        /// recalculated. With no Internet, or when any step throws, it shows an alert and returns
        /// false.
        /// </summary>
        protected bool DeleteTripLeg()
        {
            bool deleted = true;

            Android.Support.V7.App.AlertDialog.Builder alertNoInternet = null;
            string server = dataHolder.Preferences.GetString("Server", null);
            try
            {
                var connectivity = Xamarin.Essentials.Connectivity.NetworkAccess;
                // Any state other than NetworkAccess.Internet (none, local-only, constrained,
                // unknown) blocks the delete before the processor is called.
                if (connectivity != NetworkAccess.Internet)
                {
                    alertNoInternet = new Android.Support.V7.App.AlertDialog.Builder(this);
                    alertNoInternet.SetTitle("No Internet");
                    alertNoInternet.SetMessage("You need an Internet connection to delete the trip segment. Make sure you have an internet connection and try again");
                    alertNoInternet.SetPositiveButton("OK", (senderAlert, args) =>
                    {

                    });
                    alertNoInternet.Show();
                    deleted = false;
                }
                else
                {
                    com.welvelor.voyage.TripLegProcessor.DeleteTripLeg(this.tripLeg);
                    // The trip's dates are recalculated right after the delete so that they no
                    // longer include the removed leg.
                    this.trip.RecalculateDates();
                    deleted = true;
                }
            }
            catch (Exception e)
            {
                alertNoInternet = new Android.Support.V7.App.AlertDialog.Builder(this);
                alertNoInternet.SetTitle("Delete Failed");
                alertNoInternet.SetMessage("The trip segment could not be deleted. Please try again.");
                alertNoInternet.SetPositiveButton("OK", (senderAlert, args) =>
                {

                });
                alertNoInternet.Show();
                deleted = false;
            }

            return deleted;
        }

        /// <summary>
        /// Creates a leg if none was loaded, then writes local and UTC times, locations, travel
        /// type and trip keys, and saves it. The two properties and the trip's recalculated dates
        /// are saved after the leg, so the leg exists before they are written.
        /// </summary>
        private void SaveTripSegment()
        {
            if (tripLeg == null)
            {
                tripLeg = new TripLeg();
            }

            // Each local time is converted with the time zone of its own airport, so a flight can
            // leave and land in different zones and both UTC values stay correct.
            DateTime departureDateUTC = com.welvelor.TimeZoneProcessor.LocalWindowsToUTC(departureDate, departureLocation.TimeZone);
            DateTime arrivalDateUTC = com.welvelor.TimeZoneProcessor.LocalWindowsToUTC(arrivalDate, arrivalLocation.TimeZone);
            // The travel type is looked up by the fixed name "Commercial Flight" and only its ID
            // is stored on the leg.
            com.welvelor.data.TravelType travelType = OrmTravelType.Get("Commercial Flight");

            tripLeg.ArrivalDate = arrivalDate;
            tripLeg.ArrivalDateUTC = arrivalDateUTC;
            tripLeg.ArrivalLocationID = arrivalLocation.LocationID;
            tripLeg.DepartureDate = departureDate;
            tripLeg.DepartureDateUTC = departureDateUTC;
            tripLeg.DepartureLocationID = departureLocation.LocationID;
            // LastModified is set in UTC, ModifiedBy is set to -1 and SyncStatus to "Pending" on
            // every save, whether the leg is new or existing.
            tripLeg.LastModified = DateTime.UtcNow;
            tripLeg.ModifiedBy = -1;
            tripLeg.SyncStatus = "Pending";
            tripLeg.TravelTypeID = travelType.TravelTypeID;
            tripLeg.TripGUID = trip.TripGUID;
            tripLeg.TripID = trip.TripID;
            OrmTripLeg.Save(tripLeg);

            // The properties are the records loaded in OnCreate; only their values change before
            // they are saved again.
            propertyAirlineCode.Value = airline.IATACode;
            OrmTripLegProperty.Save(propertyAirlineCode);
            propertyFlightNumber.Value = EditTextFlightNumber.Text;
            OrmTripLegProperty.Save(propertyFlightNumber);

            // Runs last so that the trip's dates take the leg just saved into account.
            trip.RecalculateDates();
        }
    }
}

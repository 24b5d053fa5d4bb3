/*
 * Lets the traveller create or edit one leg of a trip: its travel type, its departure and arrival
 * locations and dates, and, under active tracking, confirmation of departure and arrival. OnCreate
 * loads the trip and an optional existing leg from intent extras. It then wires every field's
 * click and focus events to a picker: lookup activities for the travel type and the locations,
 * whose results come back through OnActivityResult, and time and date dialog fragments. Choices
 * are held in nullable fields until the Save toolbar action validates them, converts the local
 * times to UTC, stores the leg and recalculates the trip's dates. The Delete action asks for
 * confirmation and needs Internet access. The confirm buttons run TripLegProcessor on a background
 * task and report back on the UI thread.
 */
using System;
using System.Net;
using System.Collections.Generic;

using Android.App;
using Android.Content;

using Xamarin.Essentials;

using Android.OS;
using Android.Widget;

using Android.Support.V7.App;

using Android.Content.PM;

using Android.Views;

using Newtonsoft.Json;

using com.welvelor.voyage;

using com.welvelor.data;
using com.welvelor;

using Com.WelveLor;
using Com.Welvelor.UI;
using com.welvelor.UI.Trip;

using Android.Support.V4.View;
using Com.Welvelor.Utils;
using NodaTime;

using System.Net.Http;
using Android.Support.V4.App;
using Android.Telephony;

using System.Threading.Tasks;


namespace Voyage {
        #region Activity: Trip Segment
    /// <summary>
    /// Activity for when a traveller is creating/editing a trip segment
    /// </summary>
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ActivityTripSegment : AppCompatActivity {
        #region Variable Declaration
        /// <summary>
        /// Shared singleton. Its TravellerSettings decides in DisplayTripLeg whether the action
        /// buttons appear.
        /// </summary>
        protected DataHolder dataHolder;

        protected String TripGUID;
        protected String TripLegGUID;

        protected Trip trip;
        protected TripLeg tripLeg;
        /// <summary>
        /// The travel type, the two dates and the two locations stay null until loaded from a leg
        /// or picked. SaveTripSegment refuses to save while any of them is null.
        /// </summary>
        protected TravelType travelType;

        protected DateTime? departureDate;
        protected com.welvelor.data.Location departureLocation;

        protected DateTime? arrivalDate;
        protected com.welvelor.data.Location arrivalLocation;

        public List<SegmentPart> TripSegmentPartList;
        public List<Object> TripSegmentList;

        protected ImageButton ImageButtonDepartureMap;
        protected ImageButton ImageButtonArrivalMap;

        protected ImageView imageTravelType;
        protected TextView textViewtTravelType;
        protected TextView TextViewDepartureLocation;
        protected TextView TextViewDepartureDate;

        protected TextView TextViewArrivalLocation;
        protected TextView TextViewArrivalDate;

        protected TextView TextViewActions;
        protected Button TripSegmentButtonConfirm;
        protected Button TripSegmentButtonArrive;
        #endregion

        /// <summary>
        /// Processes a request to display this activity
        /// </summary>
        /// <param name="savedInstanceState">A parameter used when an activity is recreated during its lifecycle</param>
        protected override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);
            this.Title = "PELRAVEL Travel - Trip Segment";
            dataHolder = DataHolder.getInstance();
            this.SetContentView(Resource.Layout.activity_tripsegment);

            TripGUID = Intent.GetStringExtra("TripGUID");
            // Save copies this trip's GUID and ID into the leg, and both save and delete call
            // RecalculateDates on it.
            trip = com.welvelor.data.OrmTrip.Get(TripGUID);

            TripLegGUID = Intent.GetStringExtra("TripLegGUID");

            // Set only when an existing leg is being edited. When it is null, SaveTripSegment
            // creates a new TripLeg.
            if (TripLegGUID != null) tripLeg = com.welvelor.data.OrmTripLeg.Get(TripLegGUID); ;

            var travelTypeID = Intent.GetStringExtra("TravelType");

            // A travel type passed by the caller preselects the type. It is read as a string here,
            // while OnActivityResult reads an int TravelTypeID.
            if (travelTypeID != null) travelType = OrmTravelType.Get(travelTypeID);

            imageTravelType = FindViewById<ImageView>(Resource.Id.imageViewTravelType);

            ImageButtonDepartureMap = FindViewById<ImageButton>(Resource.Id.ImageButtonDepartureMap);
            ImageButtonDepartureMap.Click += ImageButtonDepartureMap_OnClick;

            ImageButtonArrivalMap = FindViewById<ImageButton>(Resource.Id.ImageButtonArrivalMap);
            ImageButtonArrivalMap.Click += ImageButtonArrivalMap_OnClick;

            textViewtTravelType = FindViewById<TextView>(Resource.Id.textViewTravelType);
            // Both click and focus open the picker. The focus handler checks HasFocus, so losing
            // focus does not open it again; the same pairing is used for the four fields below.
            textViewtTravelType.Click += TravelTypeSelect_OnClick;
            textViewtTravelType.FocusChange += TravelTypeSelect_Focus;

            TextViewDepartureLocation = FindViewById<TextView>(Resource.Id.TextViewDepartureLocation);
            TextViewDepartureLocation.Click += DepartureLocationSelect_OnClick;
            TextViewDepartureLocation.FocusChange += DepartureLocationSelect_Focus;

            TextViewDepartureDate = FindViewById<TextView>(Resource.Id.TextViewDepartureDate);
            TextViewDepartureDate.Click += DepartureDateSelect_OnClick;
            TextViewDepartureDate.FocusChange += DepartureDateSelect_Focus;

            TextViewArrivalLocation = FindViewById<TextView>(Resource.Id.TextViewArrivalLocation);
            TextViewArrivalLocation.Click += ArrivalLocationSelect_OnClick;
            TextViewArrivalLocation.FocusChange += ArrivalLocationSelect_Focus;

            TextViewArrivalDate = FindViewById<TextView>(Resource.Id.TextViewArrivalDate);
            TextViewArrivalDate.Click += ArrivalDateSelect_OnClick;
            TextViewArrivalDate.FocusChange += ArrivalDateSelect_Focus;

            TextViewActions = FindViewById<TextView>(Resource.Id.TextViewActions);

            TripSegmentButtonConfirm = FindViewById<Button>(Resource.Id.TripSegmentButtonConfirm);
            TripSegmentButtonConfirm.Click += ButtonConfirm_OnClick;

            TripSegmentButtonArrive = FindViewById<Button>(Resource.Id.TripSegmentButtonArrive);
            TripSegmentButtonArrive.Click += ButtonArrive_OnClick;

            // Shows a preselected type. When a leg is loaded, DisplayTripLeg replaces it with the
            // leg's own type.
            if (travelType!=null) {
                textViewtTravelType.Text = travelType.TravelTypeName;
                imageTravelType.SetImageResource(ImageHelper.GetSegmentImage(travelType));
            }
            
            if (tripLeg!=null) {
                DisplayTripLeg();
            }
        }

        /// <summary>
        /// Processes a request to display a trip leg
        /// </summary>
        private void DisplayTripLeg() {
            // The leg's stored travel type wins over any type passed in the intent.
            travelType = OrmTravelType.Get(tripLeg.TravelTypeID);
            textViewtTravelType.Text = travelType.TravelTypeName;
            imageTravelType.SetImageResource(ImageHelper.GetSegmentImage(travelType));

            // A loaded leg must have both dates; .Value on a null DateTime? throws
            // InvalidOperationException. The display uses the culture's long date pattern "D"
            // followed by the short time pattern "t".
            departureDate = tripLeg.DepartureDate.Value;
            TextViewDepartureDate.Text = departureDate.Value.ToString("D") + " " + tripLeg.DepartureDate.Value.ToString("t");
            departureLocation = OrmLocation.Get(tripLeg.DepartureLocationID);
            // Locations are shown as "Place, City, Country", the same format OnActivityResult uses
            // after a lookup.
            TextViewDepartureLocation.Text = departureLocation.Place + ", " + departureLocation.City + ", " + departureLocation.Country;

            arrivalDate = tripLeg.ArrivalDate.Value;
            TextViewArrivalDate.Text = arrivalDate.Value.ToString("D") + " " + arrivalDate.Value.ToString("t");
            arrivalLocation = OrmLocation.Get(tripLeg.ArrivalLocationID);
            TextViewArrivalLocation.Text = arrivalLocation.Place + ", " + arrivalLocation.City + ", " + arrivalLocation.Country;

            // The action row and its buttons appear only when traveller settings exist and the
            // tracking type is exactly "Active". Otherwise all three are hidden.
            if ((dataHolder.TravellerSettings != null) && (dataHolder.TravellerSettings.TravelTrackingType == "Active")) {
                TextViewActions.Visibility = ViewStates.Visible;

                // The two buttons are decided independently: ConfirmedStatus "Confirmed" hides the
                // departure button, and TripLegStatus "Arrived" hides the arrival button.
                if (tripLeg.ConfirmedStatus == "Confirmed") TripSegmentButtonConfirm.Visibility = ViewStates.Invisible;
                else { 
                    TripSegmentButtonConfirm.Text = "Confirm Departure";
                    TripSegmentButtonConfirm.Visibility = ViewStates.Visible;
                }

                if (tripLeg.TripLegStatus == "Arrived") TripSegmentButtonArrive.Visibility = ViewStates.Invisible;
                else {
                    TripSegmentButtonArrive.Text = "Confirm Arrival";
                    TripSegmentButtonArrive.Visibility = ViewStates.Visible;
                }

            } else {
                TextViewActions.Visibility = ViewStates.Invisible;
                TripSegmentButtonConfirm.Visibility = ViewStates.Invisible;
                TripSegmentButtonArrive.Visibility = ViewStates.Invisible;
            }
        }
        
        /// <summary>
        /// Processes a request to display a geo location for the departure location
        /// </summary>
        private void ImageButtonDepartureMap_OnClick(object sender, EventArgs eventArgs) {
            // A missing location or an empty coordinate string stops here with a toast, so no map
            // intent is built.
            if ((departureLocation == null) || (departureLocation.Latitude == "") || (departureLocation.Longitude == "")) {
                RunOnUiThread(() => {
                    Toast.MakeText(this, "Departure location or coordinates are missing. Make sure you have a valid location.", ToastLength.Short).Show();
                });
                return;
            }

            try {
                    // For example, latitude 51.5, longitude -0.1 and place X give
                    // "geo:51.5,-0.1?q=51.5,-0.1(X)", which asks a map app to mark that point with
                    // the place name as its label. StartActivity throws when no app handles the
                    // intent, and the catch turns that into a toast.
                    var geoUri = Android.Net.Uri.Parse("geo:" + departureLocation.Latitude + "," + departureLocation.Longitude + "?q=" + departureLocation.Latitude + "," + departureLocation.Longitude + "(" + departureLocation.Place + ")");
                    var mapIntent = new Android.Content.Intent(Intent.ActionView, geoUri);
                    this.StartActivity(mapIntent);
            } catch (Exception) {
                RunOnUiThread(() => {
                    Toast.MakeText(this, "Cannot open the departure location.", ToastLength.Short).Show();
                });
            }
        }

        /// <summary>
        /// Processes a request to display a geo location for the aarival location
        /// </summary>
        private void ImageButtonArrivalMap_OnClick(object sender, EventArgs eventArgs) {
            // Mirrors the departure handler, using the arrival location.
            if ((arrivalLocation == null) || (arrivalLocation.Latitude == "") || (arrivalLocation.Longitude == "")) {
                RunOnUiThread(() => {
                    Toast.MakeText(this, "Arrival location or coordinates are missing. Make sure you have a valid location.", ToastLength.Short).Show();
                });
                return;
            }

            try {
                var geoUri = Android.Net.Uri.Parse("geo:" + arrivalLocation.Latitude + "," + arrivalLocation.Longitude + "?q=" + arrivalLocation.Latitude + "," + arrivalLocation.Longitude + "(" + arrivalLocation.Place + ")");
                var mapIntent = new Android.Content.Intent(Intent.ActionView, geoUri);
                this.StartActivity(mapIntent);
            } catch (Exception) {
                RunOnUiThread(() => {
                    Toast.MakeText(this, "Cannot open the arrival location.", ToastLength.Short).Show();
                });
            }
        }

        /// <summary>
        /// Processes a request to display the travel types lookup
        /// </summary>
        private void TravelTypeSelect_OnClick(object sender, EventArgs eventArgs){
            var activity = new Intent(Android.App.Application.Context, typeof(ActivityTravelTypes));
            // All lookups use request code 0. OnActivityResult tells their results apart by the
            // extras returned, not by the code.
            StartActivityForResult(activity, 0);
        }

        /// <summary>
        /// Processes a request to display the travel types lookup
        /// </summary>
        private void TravelTypeSelect_Focus(object sender, EventArgs eventArgs) {
            if (textViewtTravelType.HasFocus) {
                TravelTypeSelect_OnClick(sender, eventArgs);
            }
        }

        /// <summary>
        /// Processes a request to display the departure location lookup
        /// </summary>
        private void DepartureLocationSelect_OnClick(object sender, EventArgs eventArgs) {
            var activity = new Intent(Android.App.Application.Context, typeof(ActivityLocationsLookup));
            // "Start" is expected back in the result's Direction extra, so that OnActivityResult
            // fills the departure field.
            activity.PutExtra("Direction", "Start");

            // Flight types request airports and "Train" requests train stations. Any other type,
            // or no type yet, sends no LocationType extra.
            if (travelType?.TravelTypeName == "Commercial Flight" || travelType?.TravelTypeName == "Charter Flight" || travelType?.TravelTypeName == "Private Jet")
            {
                activity.PutExtra("LocationType", "Airport");
            }
            else if (travelType?.TravelTypeName == "Train")
            {
                activity.PutExtra("LocationType", "Train Station");
            }
            
            StartActivityForResult(activity, 0);
        }

        /// <summary>
        /// Processes a request to display the departure location lookup
        /// </summary>
        private void DepartureLocationSelect_Focus(object sender, EventArgs eventArgs) {
            if (TextViewDepartureLocation.HasFocus) {
                DepartureLocationSelect_OnClick(sender, eventArgs);
            }
        }

        /// <summary>
        /// Processes a request to display the departure date and time chooser
        /// </summary>
        private void DepartureDateSelect_OnClick(object sender, EventArgs eventArgs)
        {
            // Keeps the date already chosen, or today when there is none, and replaces only the
            // hour and minute, with seconds set to zero. For example, 14:30 picked with no date
            // yet gives today at 14:30.
            void handleTimeDialog(DateTime time)
            {
                var current = departureDate ?? DateTime.Today;
                departureDate = new DateTime(current.Year, current.Month, current.Day,time.Hour,time.Minute,00);
                TextViewDepartureDate.Text = departureDate.Value.ToString("D") + " " + departureDate.Value.ToString("t");
            }

            var fragment = TimePickerFragment.NewInstance(handleTimeDialog);

            // Both dialogs are shown from one click. Each callback merges its part into
            // departureDate, so the final value combines the two no matter which dialog is
            // answered first.
            fragment.Show(FragmentManager, TimePickerFragment.TAG);

            void handleDateDialog(DateTime date)
            {
                // Keeps the hour and minute already chosen. With no earlier value it uses
                // DateTime.Today, whose time is midnight, so a date picked alone reads as 00:00.
                var current = departureDate ?? DateTime.Today;
                departureDate = new DateTime(date.Year, date.Month, date.Day, current.Hour, current.Minute,0);

                TextViewDepartureDate.Text = departureDate.Value.ToString("D") + " " + departureDate.Value.ToString("t");
            }

            var fragmentdate = DatePickerFragment.NewInstance(handleDateDialog);

            fragmentdate.Show(FragmentManager, DatePickerFragment.TAG);
        }

        /// <summary>
        /// Processes a request to display the departure date and time chooser
        /// </summary>
        private void DepartureDateSelect_Focus(object sender, EventArgs eventArgs)
        {
            if (TextViewDepartureDate.HasFocus)
            {
                DepartureDateSelect_OnClick(sender, eventArgs);
            }
        }

        /// <summary>
        /// Processes a request to display the arrival location lookup
        /// </summary>
        private void ArrivalLocationSelect_OnClick(object sender, EventArgs eventArgs) {
            var activity = new Intent(Android.App.Application.Context, typeof(ActivityLocationsLookup));
            activity.PutExtra("Direction", "End");

            if (travelType?.TravelTypeName == "Commercial Flight" || travelType?.TravelTypeName == "Charter Flight" || travelType?.TravelTypeName == "Private Jet")
            {
                activity.PutExtra("LocationType", "Airport");
            }
            else if (travelType?.TravelTypeName == "Train")
            {
                activity.PutExtra("LocationType", "Train Station");
            }

            StartActivityForResult(activity, 0);
        }

        /// <summary>
        /// Processes a request to display the arrival location lookup
        /// </summary>
        private void ArrivalLocationSelect_Focus(object sender, EventArgs eventArgs) {
            if (TextViewArrivalLocation.HasFocus) {
                ArrivalLocationSelect_OnClick(sender, eventArgs);
            }
        }

        /// <summary>
        /// Processes a request to display the arrival date and time chooser
        /// </summary>
        private void ArrivalDateSelect_OnClick(object sender, EventArgs eventArgs) {
            // Same merging as the departure handler, applied to arrivalDate.
            void handleTimeDialog(DateTime time)
            {
                var current = arrivalDate ?? DateTime.Today;
                arrivalDate = new DateTime(current.Year, current.Month, current.Day, time.Hour, time.Minute, 00);
                TextViewArrivalDate.Text = arrivalDate.Value.ToString("D") + " " + arrivalDate.Value.ToString("t");
            }

            var fragment = TimePickerFragment.NewInstance(handleTimeDialog);

            // Both pickers are shown together, and each callback updates only its own part of
            // arrivalDate.
            fragment.Show(FragmentManager, TimePickerFragment.TAG);

            void handleDateDialog(DateTime date)
            {
                var current = arrivalDate ?? DateTime.Today;
                // Keeps the existing hour and minute, or midnight when no arrival was set, and
                // takes the year, month and day from the picker.
                arrivalDate = new DateTime(date.Year, date.Month, date.Day, current.Hour, current.Minute, 0);

                TextViewArrivalDate.Text = arrivalDate.Value.ToString("D") + " " + arrivalDate.Value.ToString("t");
            }

            var fragmentdate = DatePickerFragment.NewInstance(handleDateDialog);

            fragmentdate.Show(FragmentManager, DatePickerFragment.TAG);
        }

        /// <summary>
        /// Processes a request to display the arrival date and time chooser
        /// </summary>
        private void ArrivalDateSelect_Focus(object sender, EventArgs eventArgs) {
            if (TextViewArrivalDate.HasFocus) {
                ArrivalDateSelect_OnClick(sender, eventArgs);
            }
        }

        /// <summary>
        /// Processes a request to confirm departure
        /// </summary>
        private void ButtonConfirm_OnClick(object sender, EventArgs eventArgs) {
            // Task.Run keeps TripLegProcessor.ProcessAction off the UI thread. Feedback is posted
            // back through RunOnUiThread.
            Task.Run(() => ProcessTripLegAction("Confirm", "Departure confirmation"));
        }

        /// <summary>
        /// Processes a request to confirm arrival
        /// </summary>
        private void ButtonArrive_OnClick(object sender, EventArgs eventArgs) {
            Task.Run(() => ProcessTripLegAction("Arrive", "Arrival confirmation"));
        }

        /// <summary>
        /// Processes a request for a trip leg action for the current trip leg
        /// </summary>
        /// <param name="action">The action to execute</param>
        /// <param name="actionDescription">The description of the action to display on a successful or failed execution</param>
        private async void ProcessTripLegAction(String action, String actionDescription) {
            try {
                // Any exception thrown here, whatever its cause, leads to the failure toast, and
                // the buttons stay as they were.
                TripLegProcessor.ProcessAction(tripLeg, action);

                // This code runs on a thread-pool thread, so view and toast changes must be posted
                // to the UI thread.
                RunOnUiThread(() => {
                    // The button of the action just done is hidden, as DisplayTripLeg does for a
                    // leg loaded with that status.
                    if (action == "Confirm") TripSegmentButtonConfirm.Visibility = ViewStates.Invisible;
                    else if (action == "Arrive") TripSegmentButtonArrive.Visibility = ViewStates.Invisible;
                    Toast.MakeText(this, actionDescription + " successful", ToastLength.Short).Show();
                });
            } catch (Exception) {
                RunOnUiThread(() => { Toast.MakeText(this, actionDescription + " failed. Please try again later.", ToastLength.Short).Show(); });
            }
        }
    
        /// <summary>
        /// Processes any requests to capture data received from other activities.
        /// </summary>
        /// <param name="requestCode">Code the determines what action was completed in the recieving activity</param>
        /// <param name="resultCode">Code that details whether any data was returned by the recieving activity</param>
        /// <param name="data">An intent that stores data that can be read from this activity</param>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data) {
            // Every lookup returns here. A value of -1 means the extra was absent, so a result
            // updates the travel type, a location, or both, depending on what it carries.
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok) {
                var newTravelTypeID = data.GetIntExtra("TravelTypeID", -1);

                if (newTravelTypeID != -1) {
                    travelType = OrmTravelType.Get(newTravelTypeID);
                    textViewtTravelType.Text = travelType.TravelTypeName;
                    imageTravelType.SetImageResource(ImageHelper.GetSegmentImage(travelType));
                }

                var location = data.GetIntExtra("LocationID", -1);
                var direction = data.GetStringExtra("Direction");

                // A location is applied only when both LocationID and Direction are present.
                // "Start" fills the departure field, and any other direction fills the arrival
                // field.
                if ((direction != null) && (location != -1)) {
                    if (direction == "Start") {
                        departureLocation = OrmLocation.Get(location);
                        TextViewDepartureLocation.Text = departureLocation.Place + ", " + departureLocation.City + ", " + departureLocation.Country;
                    } else {
                        arrivalLocation = OrmLocation.Get(location);
                        TextViewArrivalLocation.Text = arrivalLocation.Place + ", " + arrivalLocation.City + ", " + arrivalLocation.Country;
                    }
                }
            }
        }

        /// <summary>
        /// Processes a request to open the action bar 
        /// </summary>
        /// <param name="menu">A menu containing the two actions on the action bar</param>
        public override bool OnCreateOptionsMenu(IMenu menu) {
            // Inflates the toolbar menu that holds the delete and save items handled in
            // OnOptionsItemSelected.
            MenuInflater.Inflate(Resource.Menu.toolbar_menu_tripsegment, menu);
            return base.OnCreateOptionsMenu(menu);
        }
 
        /// <summary>
        /// Processes a selection of either of the action bar's two actions
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item) {
            // Empty intent that only carries Result.Ok back to the caller after a successful save.
            var intent = new Android.Content.Intent();
            Boolean success = true;

            switch (item.ItemId) {
                case (Resource.Id.trip_segment_toolbar_delete):
                    Android.Support.V7.App.AlertDialog.Builder alert = null;

                    alert = new Android.Support.V7.App.AlertDialog.Builder(this);
                    alert.SetTitle("Delete Segment");

                    alert.SetMessage("Are you sure you want to delete the trip segment?");
                    // Deletion runs only on Yes, after this method has already returned. The
                    // activity finishes only when DeleteTripLeg reports success, and any exception
                    // is swallowed, so the activity then stays open.
                    alert.SetPositiveButton("Yes", (senderAlert, args) => {
                        try {
                            success = DeleteTripLeg();

                            if (success) Finish();
                        }
                        catch {
                        }
                    });
                    alert.SetNegativeButton("No", (senderAlert, args) => { });

                    alert.Show();
                        break;
                case (Resource.Id.trip_segment_toolbar_save):
                    // When validation fails, SaveTripSegment has already shown a toast, and the
                    // activity stays open for correction.
                    success = SaveTripSegment();

                    if (success) {
                        SetResult(Result.Ok, intent);
                        Finish();
                    }
                    break;
            }
            // Both handled items still fall through to the base implementation, whose return value
            // is passed back.
            return base.OnOptionsItemSelected(item);
        }


        /// <summary>
        /// Deletes a trip leg
        /// </summary>
        protected Boolean DeleteTripLeg() {
            Boolean success = true;
            Android.Support.V7.App.AlertDialog.Builder alert = null;

            try {
                 // Any network access level other than NetworkAccess.Internet blocks the deletion
                 // with a dialog and returns false.
                 var accessInfo = Connectivity.NetworkAccess;
                 if (accessInfo != NetworkAccess.Internet) {
                    alert = new Android.Support.V7.App.AlertDialog.Builder(this);
                    alert.SetTitle("No Internet");
                    alert.SetMessage("You need an Internet connection to delete the trip segment. Make sure you have an internet connection and try again");
                    alert.SetPositiveButton("OK", (senderAlert, args) => { });
                    alert.Show();

                    success = false;
                 } else {
                    // The trip's dates are recalculated once the leg is removed. An exception from
                    // either call lands in the catch below, which shows a dialog and returns
                    // false.
                    TripLegProcessor.DeleteTripLeg(tripLeg);
                    trip.RecalculateDates();
                    success = true;
                }
            } catch (Exception) {
                alert = new Android.Support.V7.App.AlertDialog.Builder(this);
                alert.SetTitle("Delete Failed");
                alert.SetMessage("The trip segment could not be deleted. Please try again.");
                alert.SetPositiveButton("OK", (senderAlert, args) => { });
                alert.Show();
                        
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Save the trip leg
        /// </summary>
        private Boolean SaveTripSegment() {
            // Fields are checked in order: travel type, departure location, departure date,
            // arrival location, arrival date. The first missing one gets a toast, and the method
            // returns false without storing anything.
            if (travelType == null || textViewtTravelType.Text == "") {
                RunOnUiThread(() => {
                    Toast.MakeText(this, "Travel type is missing. Please select a travel type", ToastLength.Short).Show();
                });

                return false;
            }

            if (departureLocation == null) {
                RunOnUiThread(() => { 
                    Toast.MakeText(this, "Departure location is missing. Please select a departure location", ToastLength.Short).Show();
                });
                
                return false;
            }

            if (departureDate == null) {
                RunOnUiThread(() => { 
                    Toast.MakeText(this, "Departure date is missing. Please select a departure date", ToastLength.Short).Show();
                });
                
                return false;
            }
            
            if (arrivalLocation == null) {
                RunOnUiThread(() => { 
                    Toast.MakeText(this, "Arrival location is missing. Please select a travel type", ToastLength.Short).Show();
                });
                
                return false;
            }

            if (arrivalDate == null) {
                RunOnUiThread(() => { 
                    Toast.MakeText(this, "Arrival date is missing. Please select a arrival date", ToastLength.Short).Show();
                });
                
                return false;
            }

            // When editing, the loaded leg instance is updated in place; otherwise a new leg is
            // created.
            if (tripLeg == null) tripLeg = new TripLeg();

            // Each date is entered as local time at its own location and converted to UTC with
            // that location's TimeZone. The leg keeps both forms, so a leg that crosses time zones
            // has comparable UTC times.
            DateTime depTimeUTC = TimeZoneProcessor.LocalWindowsToUTC(departureDate.Value, departureLocation.TimeZone);
            DateTime arrTimeUTC = TimeZoneProcessor.LocalWindowsToUTC(arrivalDate.Value, arrivalLocation.TimeZone);

            tripLeg.ArrivalDate = arrivalDate.Value;
            tripLeg.ArrivalDateUTC = arrTimeUTC;
            tripLeg.ArrivalLocationID = arrivalLocation.LocationID;
            tripLeg.DepartureDate = departureDate.Value;
            tripLeg.DepartureDateUTC = depTimeUTC;
            tripLeg.DepartureLocationID = departureLocation.LocationID;
            // Set on every save: LastModified takes the current UTC time, ModifiedBy is -1, and
            // SyncStatus is "Pending".
            tripLeg.LastModified = DateTime.UtcNow;
            tripLeg.ModifiedBy = -1;
            tripLeg.SyncStatus = "Pending";
            tripLeg.TravelTypeID = travelType.TravelTypeID;
            tripLeg.TripGUID = trip.TripGUID;
            tripLeg.TripID = trip.TripID;
                
            // The leg is stored first and the trip's dates are recalculated afterwards, the same
            // order DeleteTripLeg uses.
            OrmTripLeg.Save(tripLeg);
            trip.RecalculateDates();
            
            return true;
        }
    }
        #endregion
} 

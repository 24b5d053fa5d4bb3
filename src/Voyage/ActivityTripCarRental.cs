/*
 * Edits one car rental within a trip. It loads the trip and, when a rental GUID is passed in, the
 * existing rental. The user picks pick-up and drop-off locations through a lookup screen and dates
 * through date and time dialogs. Those choices stay in the location and date fields until the save
 * menu item converts each local time to UTC with its location's time zone, stores the rental and
 * recalculates the trip's dates. The delete menu item asks for confirmation and needs an Internet
 * connection, and the map buttons pass a location's stored coordinates to a map app.
 */
using System;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;

using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V4.View;
using Android.Support.V7.Widget;

using Com.Welvelor.UI;
using Com.WelveLor;

using com.welvelor.UI;
using com.welvelor;
using com.welvelor.voyage;

using data = com.welvelor.data;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace Voyage
{
    /// <summary>
    /// Portrait-only screen. The trip, the rental being edited and the current pick-up and drop-off
    /// choices are kept in fields so the event handlers, the result callback and the save step all
    /// read the same state.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ActivityTripCarRental : AppCompatActivity
    {
        protected DataHolder dataHolder;
        protected string TripGUID;
        protected string TripVehicleGUID;

        /// <summary>
        /// Loaded from the TripGUID extra. Saving and deleting both use it to link the rental and
        /// to recalculate the trip's dates, so the extra must name an existing trip.
        /// </summary>
        protected data.Trip trip;
        /// <summary>
        /// Null when no TripVehicleGUID extra was passed, which marks a new rental.
        /// SaveTripCarRental then creates it on first save.
        /// </summary>
        protected data.TripVehicle tripVehicle;

        protected ImageButton ImageButtonPickUpMap;
        protected ImageButton ImageButtonDropOffMap;

        protected TextView TextViewPickUpLocation;
        protected TextView TextViewPickUpDate;
        protected TextView TextViewDropOffLocation;
        protected TextView TextViewDropOffDate;

        /// <summary>
        /// Set from the stored rental or from the lookup result. Save is refused while either
        /// location is still null, because its time zone is needed.
        /// </summary>
        protected data.Location pickUpLocation;
        protected data.Location dropOffLocation;

        /// <summary>
        /// Starts at the current UTC time until the stored rental or a picker replaces it. On save
        /// it is treated as a local time in the location's time zone.
        /// </summary>
        protected DateTime pickUpDate = DateTime.UtcNow;
        protected DateTime dropOffDate = DateTime.UtcNow;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Title = "PELRAVEL Travel - Car Rental";

            dataHolder = DataHolder.getInstance();

            SetContentView(Resource.Layout.activity_trip_car_rental);

            // The trip is looked up at once. The rental extra is optional and only read when
            // present.
            TripGUID = Intent.GetStringExtra("TripGUID");
            trip = data.OrmTrip.Get(TripGUID);

            TripVehicleGUID = Intent.GetStringExtra("TripVehicleGUID");
            if (TripVehicleGUID != null)
            {
                tripVehicle = data.OrmTripVehicle.Get(TripVehicleGUID);
            }

            ImageButtonPickUpMap = FindViewById<ImageButton>(Resource.Id.imagebuttonPickUpMap);
            ImageButtonPickUpMap.Click += ImageButtonPickUpMap_OnClick;

            ImageButtonDropOffMap = FindViewById<ImageButton>(Resource.Id.imagebuttonDropOffMap);
            ImageButtonDropOffMap.Click += ImageButtonDropOffMap_OnClick;

            TextViewPickUpLocation = FindViewById<TextView>(Resource.Id.textview_trip_pickup_location);
            // Click and focus both open the lookup, so the field responds whether it is tapped or
            // reached by focus moving.
            TextViewPickUpLocation.Click += PickUpLocationSelect_OnClick;
            TextViewPickUpLocation.FocusChange += PickUpLocationSelect_Focus;

            TextViewPickUpDate = FindViewById<TextView>(Resource.Id.textview_trip_pickup_date);
            TextViewPickUpDate.Click += PickUpDateSelect_OnClick;
            TextViewPickUpDate.FocusChange += PickUpDateSelect_Focus;

            TextViewDropOffLocation = FindViewById<TextView>(Resource.Id.textview_trip_dropoff_location);
            TextViewDropOffLocation.Click += DropOffLocationSelect_OnClick;
            TextViewDropOffLocation.FocusChange += DropOffLocationSelect_Focus;

            TextViewDropOffDate = FindViewById<TextView>(Resource.Id.textview_trip_dropoff_date);
            TextViewDropOffDate.Click += DropOffDateSelect_OnClick;
            TextViewDropOffDate.FocusChange += DropOffDateSelect_Focus;

            // Only an existing rental pre-fills the fields. For a new one the labels stay as laid
            // out and the dates keep their UTC-now defaults.
            if (tripVehicle != null)
            {
                DispalyTripVehicle();
            }

        }
        #region trip type

        /// <summary>
        /// Copies the stored rental into the fields as well as the labels. A save without edits
        /// therefore writes back the same dates and location IDs. "D" gives the culture's long date
        /// and "t" its short time.
        /// </summary>
        private void DispalyTripVehicle()
        {
            pickUpDate = tripVehicle.PickupDate;
            TextViewPickUpDate.Text = pickUpDate.ToString("D") + " " + tripVehicle.PickupDate.ToString("t");

            // Location IDs on the rental are resolved to full records, because the map buttons
            // need coordinates and saving needs each location's time zone.
            pickUpLocation = data.OrmLocation.Get(tripVehicle.PickupLocationID);
            TextViewPickUpLocation.Text = pickUpLocation.Place + ", " + pickUpLocation.City + ", " + pickUpLocation.Country;

            dropOffDate = tripVehicle.DropOffDate;
            TextViewDropOffDate.Text = dropOffDate.ToString("D") + " " + dropOffDate.ToString("t");

            dropOffLocation = data.OrmLocation.Get(tripVehicle.DropOffLocationID);
            TextViewDropOffLocation.Text = dropOffLocation.Place + ", " + dropOffLocation.City + ", " + dropOffLocation.Country;
        }


        #endregion
        /// <summary>
        /// Builds a geo URI of the form geo:lat,lng?q=lat,lng(Place), so a map app centres on the
        /// point and labels it with the place name.
        /// </summary>
        void ImageButtonPickUpMap_OnClick(object sender, EventArgs eventArgs)
        {
            // Coordinates are held as strings, so an empty string counts as missing along with a
            // null location. The method returns before any URI is built.
            if (pickUpLocation == null || pickUpLocation.Latitude == "" || pickUpLocation.Longitude == "")
            {
                RunOnUiThread(() => { Toast.MakeText(this, "Pick up location or coordinates are missing. Make sure you have a valid location.", ToastLength.Long).Show(); return; });
                return;
            }

            // StartActivity throws when no installed app handles the view intent; the catch turns
            // that or any other failure into a toast.
            try
            {
                Android.Net.Uri geoLocation = Android.Net.Uri.Parse("geo:" + pickUpLocation.Latitude + "," + pickUpLocation.Longitude + "?q=" + pickUpLocation.Latitude + "," + pickUpLocation.Longitude + "(" + pickUpLocation.Place + ")");
                Intent intent = new Intent(Intent.ActionView, geoLocation);
                StartActivity(intent);
            }
            catch (Exception ex)
            {
                RunOnUiThread(() => { Toast.MakeText(this, "Cannot open the rental location.", ToastLength.Long).Show(); return; });
            }
        }

        /// <summary>
        /// Same as the pick-up map button, but for the drop-off location.
        /// </summary>
        void ImageButtonDropOffMap_OnClick(object sender, EventArgs eventArgs)
        {
            if (dropOffLocation == null || dropOffLocation.Latitude == "" || dropOffLocation.Longitude == "")
            {
                RunOnUiThread(() => { Toast.MakeText(this, "Drop off location or coordinates are missing. Make sure you have a valid location.", ToastLength.Long).Show(); return; });
                return;
            }

            try
            {
                Android.Net.Uri geoLocation = Android.Net.Uri.Parse("geo:" + dropOffLocation.Latitude + "," + dropOffLocation.Longitude + "?q=" + dropOffLocation.Latitude + "," + dropOffLocation.Longitude + "(" + dropOffLocation.Place + ")");
                Intent intent = new Intent(Intent.ActionView, geoLocation);
                StartActivity(intent);
            }
            catch (Exception ex)
            {
                RunOnUiThread(() => { Toast.MakeText(this, "Cannot open the rental location.", ToastLength.Long).Show(); return; });
            }
        }

        #region travel type select
        /// <summary>
        /// Opens the travel type list with request code 0. Its result goes through the same
        /// OnActivityResult, which acts only on results carrying a location ID and a direction.
        /// </summary>
        void TravelTypeSelect_OnClick(object sender, EventArgs eventArgs)
        {
            Intent intent = new Intent(Application.Context, typeof(ActivityTravelTypes));
            StartActivityForResult(intent, 0);
        }

        void TravelTypeSelect_Focus(object sender, EventArgs eventArgs)
        {
            Intent intent = new Intent(Application.Context, typeof(ActivityTravelTypes));
            StartActivityForResult(intent, 0);
        }
        #endregion

        #region pickup
        /// <summary>
        /// Direction "Start" is sent to the lookup and expected back in its result. That is how
        /// OnActivityResult knows to fill the pick-up side. LocationType limits the lookup to car
        /// rental places.
        /// </summary>
        void PickUpLocationSelect_OnClick(object sender, EventArgs eventArgs)
        {
            Intent intent = new Intent(Application.Context, typeof(ActivityLocationsLookup));
            intent.PutExtra("Direction", "Start");
            intent.PutExtra("LocationType", "Car Rental");
            StartActivityForResult(intent, 0);
        }

        /// <summary>
        /// FocusChange fires on both gaining and losing focus. The HasFocus check opens the lookup
        /// only when focus arrives.
        /// </summary>
        void PickUpLocationSelect_Focus(object sender, EventArgs eventArgs)
        {
            if (TextViewPickUpLocation.HasFocus)
            {
                PickUpLocationSelect_OnClick(sender, eventArgs);
            }
        }

        /// <summary>
        /// Shows a time dialog, then a date dialog. Each callback replaces only its own half of
        /// pickUpDate and keeps the rest. For example, choosing 14:30 keeps the year, month and day
        /// and sets the time to 14:30:00, while choosing a date keeps the current hour and minute.
        /// Seconds always become 0.
        /// </summary>
        void PickUpDateSelect_OnClick(object sender, EventArgs eventArgs)
        {
            TimePickerFragment timeDialog = TimePickerFragment.NewInstance(time =>
            {
                pickUpDate = new DateTime(pickUpDate.Year, pickUpDate.Month, pickUpDate.Day, time.Hour, time.Minute, 0);
                TextViewPickUpDate.Text = pickUpDate.ToString("D") + " " + pickUpDate.ToString("t");
            });

            timeDialog.Show(FragmentManager, TimePickerFragment.TAG);

            DatePickerFragment dateDialog = DatePickerFragment.NewInstance(date =>
            {
                pickUpDate = new DateTime(date.Year, date.Month, date.Day, pickUpDate.Hour, pickUpDate.Minute, 0);
                TextViewPickUpDate.Text = pickUpDate.ToString("D") + " " + pickUpDate.ToString("t");
            });

            dateDialog.Show(FragmentManager, DatePickerFragment.TAG);
        }

        void PickUpDateSelect_Focus(object sender, EventArgs eventArgs)
        {
            if (TextViewPickUpDate.HasFocus)
            {
                PickUpDateSelect_OnClick(sender, eventArgs);
            }
        }
        #endregion
        #region dropoff
        /// <summary>
        /// Sends direction "End". OnActivityResult treats any direction other than "Start" as the
        /// drop-off side.
        /// </summary>
        void DropOffLocationSelect_OnClick(object sender, EventArgs eventArgs)
        {
            Intent intent = new Intent(Application.Context, typeof(ActivityLocationsLookup));
            intent.PutExtra("Direction", "End");
            intent.PutExtra("LocationType", "Car Rental");
            StartActivityForResult(intent, 0);
        }

        void DropOffLocationSelect_Focus(object sender, EventArgs eventArgs)
        {
            if (TextViewDropOffLocation.HasFocus)
            {
                DropOffLocationSelect_OnClick(sender, eventArgs);
            }
        }

        /// <summary>
        /// Same two-dialog edit as for pick-up, applied to dropOffDate.
        /// </summary>
        void DropOffDateSelect_OnClick(object sender, EventArgs eventArgs)
        {
            TimePickerFragment timeDialog = TimePickerFragment.NewInstance(time =>
            {
                dropOffDate = new DateTime(dropOffDate.Year, dropOffDate.Month, dropOffDate.Day, time.Hour, time.Minute, 0);
                TextViewDropOffDate.Text = dropOffDate.ToString("D") + " " + dropOffDate.ToString("t");
            });

            timeDialog.Show(FragmentManager, TimePickerFragment.TAG);

            DatePickerFragment dateDialog = DatePickerFragment.NewInstance(date =>
            {
                dropOffDate = new DateTime(date.Year, date.Month, date.Day, dropOffDate.Hour, dropOffDate.Minute, 0);
                TextViewDropOffDate.Text = dropOffDate.ToString("D") + " " + dropOffDate.ToString("t");
            });

            dateDialog.Show(FragmentManager, DatePickerFragment.TAG);
        }

        void DropOffDateSelect_Focus(object sender, EventArgs eventArgs)
        {
            if (TextViewDropOffDate.HasFocus)
            {
                DropOffDateSelect_OnClick(sender, eventArgs);
            }
        }
        #endregion
        /// <summary>
        /// All launched screens use request code 0, so the result is routed by its extras. It is
        /// ignored unless the result is Ok, the direction is present and the location ID is not the
        /// -1 default. The chosen location is reloaded from storage by its ID.
        /// </summary>
        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCode == Result.Ok)
            {
                int selectedLocationID = data.GetIntExtra("LocationID", -1);
                string direction = data.GetStringExtra("Direction");
                if (direction != null && selectedLocationID != -1)
                {
                    if (direction == "Start")
                    {
                        pickUpLocation = com.welvelor.data.OrmLocation.Get(selectedLocationID);

                        TextViewPickUpLocation.Text = pickUpLocation.Place + ", " + pickUpLocation.City + ", " + pickUpLocation.Country;

                    }
                    else
                    {
                        dropOffLocation = com.welvelor.data.OrmLocation.Get(selectedLocationID);

                        TextViewDropOffLocation.Text = dropOffLocation.Place + ", " + dropOffLocation.City + ", " + dropOffLocation.Country;

                    }
                }
            }
        }

        public override bool OnCreateOptionsMenu(Android.Views.IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.trip_car_rental, menu);

            return base.OnCreateOptionsMenu(menu);
        }
        /// <summary>
        /// The save and delete items both close this screen only on success. Any other item,
        /// including the toolbar up button, falls through to the base handling.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var intent = new Intent();
            switch (item.ItemId)
            {
                case Resource.Id.menu_trip_car_rental_delete:

                    AlertDialog.Builder alert = null;

                    var server = dataHolder.Preferences.GetString("Server", null);

                    alert = new AlertDialog.Builder(this);
                    alert.SetTitle("Delete Car Rental");
                    alert.SetMessage("Are you sure you want to delete the car rental?");
                    // Deletion runs only after the user confirms. The screen closes only when
                    // DeleteTripVehicle reports success. Otherwise it stays open behind the alert
                    // that method showed.
                    alert.SetPositiveButton("Yes", (senderAlert, args) =>
                    {
                        try
                        {
                            var deleted = DeleteTripVehicle();
                            if (deleted)
                            {
                                Finish();
                            }
                        }
                        catch
                        {

                        }
                    });
                    alert.SetNegativeButton("No", (senderAlert, args) =>
                    {
                    });

                    alert.Show();

                    break;
                case Resource.Id.menu_trip_car_rental_save:
                    // Each end's time zone turns its time into UTC, so without both locations the
                    // screen stays open with a toast.
                    if (pickUpLocation == null || dropOffLocation == null)
                    {
                        Toast.MakeText(this, "Pick up or drop off location is missing. Please select both locations", ToastLength.Short).Show();
                        break;
                    }
                    // The result is set before Finish so the calling screen receives Ok for this
                    // save.
                    SetResult(Result.Ok, intent);
                    SaveTripCarRental();
                    Finish();
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Returns true when there is nothing stored to delete, so a new, unsaved rental just
        /// closes. A stored rental is deleted only when connectivity reports Internet access. After
        /// a successful delete the trip's dates are recalculated. A missing connection or any
        /// exception shows an alert and returns false.
        /// </summary>
        protected bool DeleteTripVehicle()
        {
            var response = true;

            AlertDialog.Builder alert = null;

            var server = dataHolder.Preferences.GetString("Server", null);

            if (tripVehicle == null)
            {
                return response;
            }

            try
            {
                var reach = Xamarin.Essentials.Connectivity.NetworkAccess;
                if (reach != Xamarin.Essentials.NetworkAccess.Internet)
                {
                    alert = new AlertDialog.Builder(this);
                    alert.SetTitle("No Internet");
                    alert.SetMessage("You need an Internet connection to delete the car rental. Make sure you have an internet connection and try again");
                    alert.SetPositiveButton("OK", (senderAlert, args) => { });

                    alert.Show();
                    response = false;
                }
                else
                {
                    TripVehicleProcessor.DeleteTripVehicle(tripVehicle);
                    trip.RecalculateDates();
                    response = true;      
                }
            }
            catch (Exception ex)
            {
                alert = new AlertDialog.Builder(this);
                alert.SetTitle("Delete Failed");
                alert.SetMessage("The car rental could not be deleted. Please try again.");
                alert.SetPositiveButton("OK", (senderAlert, args) => { });

                alert.Show();
                response = false;
            }


            return response;
        }

        /// <summary>
        /// Both locations must be set before calling, as the save menu check ensures. Each local
        /// time is converted with its own location's time zone, so a one-way rental across zones
        /// gets the correct UTC for each end. Local and UTC values are both stored.
        /// </summary>
        void SaveTripCarRental()
        {
            if (tripVehicle == null)
            {
                tripVehicle = new data.TripVehicle();
            }

            var pickUpDateUTC = TimeZoneProcessor.LocalWindowsToUTC(pickUpDate, pickUpLocation.TimeZone);
            var dropOffDateUTC = TimeZoneProcessor.LocalWindowsToUTC(dropOffDate, dropOffLocation.TimeZone);

            tripVehicle.DropOffDate = dropOffDate;
            tripVehicle.DropOffDateUTC = dropOffDateUTC; 
            tripVehicle.DropOffLocationID = dropOffLocation.LocationID;

            tripVehicle.PickupDate = pickUpDate;
            tripVehicle.PickupDateUTC = pickUpDateUTC;
            tripVehicle.PickupLocationID = pickUpLocation.LocationID;

            tripVehicle.LastModified = DateTime.UtcNow;
            tripVehicle.ModifiedBy = -1;
            // Marks the record for later syncing and stamps it with the current UTC time as its
            // last change.
            tripVehicle.SyncStatus = "Pending";
            // Links the rental to its trip by both GUID and ID, then saves it locally. The trip's
            // dates are recalculated afterwards so they take in the new rental times.
            tripVehicle.TripGUID = trip.TripGUID;
            tripVehicle.TripID = trip.TripID;

            data.OrmTripVehicle.Save(tripVehicle);

            trip.RecalculateDates();
        }
    }
}

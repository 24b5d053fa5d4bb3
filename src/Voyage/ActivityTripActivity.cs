/*
 * Shows one activity of a trip for creating or editing, and saves or deletes it. OnCreate loads
 * the trip, and the activity when an activity GUID extra is present, then wires click and focus
 * handlers on the input views. Picked values are held in the fields activityLocation,
 * activityStartDate and activityEndDate. The location comes back from a lookup screen through
 * OnActivityResult, and dates and times come from picker fragments. The options menu writes these
 * fields to storage through SaveTripActivity, or removes the activity through DeleteTripActivity
 * after a confirmation dialog.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Com.Welvelor.UI;
using com.welvelor;
using com.welvelor.data;
using com.welvelor.voyage;
using Com.WelveLor;
using System;
using Xamarin.Essentials;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace Voyage
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ActivityTripActivity : AppCompatActivity
    {
        /// <summary>
        /// Set from DataHolder.getInstance in OnCreate; the handlers here use it only to read the
        /// "Server" preference.
        /// </summary>
        DataHolder dataHolder;

        protected string TripGUID;
        protected string TripActivityGUID;
        /// <summary>
        /// Always loaded in OnCreate from the TripGUID extra; SaveTripActivity copies its TripGUID
        /// and TripID into the activity.
        /// </summary>
        protected Trip trip;
        /// <summary>
        /// Null while a new activity is being created; SaveTripActivity creates the instance on
        /// first save.
        /// </summary>
        protected TripActivity tripActivity;
        protected string activityDescription;
        /// <summary>
        /// Stays null until DisplayTripActivity loads the stored location or the lookup screen
        /// returns one; the map button and the save item both check for null.
        /// </summary>
        protected com.welvelor.data.Location activityLocation;

        protected ImageButton ImageButtonMap;
        protected EditText EditTextActivityDescription;
        protected TextView TextViewActivityLocation;
        protected TextView TextViewActivityStartDate;
        protected TextView TextViewActivityEndDate;

        /// <summary>
        /// A new activity starts with the current UTC time in both fields; DisplayTripActivity
        /// replaces them with the stored local times, and the pickers then change only the date or
        /// the time part.
        /// </summary>
        protected DateTime activityStartDate = DateTime.UtcNow;
        protected DateTime activityEndDate = DateTime.UtcNow;


        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = "PELRAVEL Travel - Activity";

            dataHolder = DataHolder.getInstance();

            SetContentView(Resource.Layout.trip_activity);

            TripGUID = Intent.GetStringExtra("TripGUID");
            trip = OrmTrip.Get(TripGUID);
            // A missing TripActivityGUID extra means the screen creates a new activity, so
            // tripActivity stays null.
            TripActivityGUID = Intent.GetStringExtra("TripActivityGUID");
            if (TripActivityGUID != null)
            {
                tripActivity = OrmTripActivity.Get(TripActivityGUID);
            }

            ImageButtonMap = FindViewById<ImageButton>(Resource.Id.imageButtonMap);
            ImageButtonMap.Click += ImageButtonMap_OnClick;

            EditTextActivityDescription = FindViewById<EditText>(Resource.Id.editTextActivityDescription);

            TextViewActivityLocation = FindViewById<TextView>(Resource.Id.textViewActivityLocation);
            TextViewActivityLocation.Click += TextViewActivityLocation_OnClick;
            // Focus also opens the lookup, so reaching the field by focus behaves like a tap.
            TextViewActivityLocation.FocusChange += TextViewActivityLocation_Focus;

            TextViewActivityStartDate = FindViewById<TextView>(Resource.Id.textViewActivityStartDate);
            TextViewActivityStartDate.Click += TextViewActivityStartDate_OnClick;
            TextViewActivityStartDate.FocusChange += TextViewActivityStartDate_Focus;

            TextViewActivityEndDate = FindViewById<TextView>(Resource.Id.textViewActivityEndDate);
            TextViewActivityEndDate.Click += TextViewActivityEndDate_OnClick;
            TextViewActivityEndDate.FocusChange += TextViewActivityEndDate_Focus;

            // Only an existing activity fills the views; a new one keeps empty fields and the
            // default times.
            if (tripActivity != null)
            {
                DisplayTripActivity();
            }
        }

        private void DisplayTripActivity()
        {
            activityDescription = tripActivity.Description;
            EditTextActivityDescription.Text = activityDescription;

            activityLocation = OrmLocation.Get(tripActivity.LocationID);
            // Shown as "Place, City, Country", the same format OnActivityResult uses after a new
            // pick.
            TextViewActivityLocation.Text = activityLocation.Place + ", " + activityLocation.City + ", " + activityLocation.Country;

            activityStartDate = tripActivity.StartDate;
            // Long date pattern "D" followed by short time pattern "t", both formatted with the
            // current culture.
            TextViewActivityStartDate.Text = activityStartDate.ToString("D") + " " + activityStartDate.ToString("t");

            activityEndDate = tripActivity.EndDate;
            TextViewActivityEndDate.Text = activityEndDate.ToString("D") + " " + activityEndDate.ToString("t");
        }

        private void ImageButtonMap_OnClick(object sender, EventArgs eventArgs)
        {
            // Without a location, or with empty latitude or longitude strings, no map intent is
            // built and a toast explains why.
            if (activityLocation == null || activityLocation.Latitude == "" || activityLocation.Longitude == "")
            {
                this.RunOnUiThread(() =>
                {
                    Toast.MakeText(this, "Activity location or coordinates are missing. Make sure you have a valid location.", ToastLength.Long).Show();
                });
                return;
            }

            try
            {
                // For latitude 48.85, longitude 2.35 and place "Museum" this builds
                // "geo:48.85,2.35?q=48.85,2.35(Museum)", where the q part asks the map app to drop
                // a labelled marker at those coordinates.
                Android.Net.Uri geoLocation = Android.Net.Uri.Parse("geo:" + activityLocation.Latitude + "," + activityLocation.Longitude + "?q=" + activityLocation.Latitude + "," + activityLocation.Longitude + "(" + activityLocation.Place + ")");
                Android.Content.Intent mapIntent = new Android.Content.Intent(Android.Content.Intent.ActionView, geoLocation);
                // StartActivity throws when no installed app handles the geo intent; the catch
                // below turns that into a toast.
                this.StartActivity(mapIntent);
            }
            catch (Exception ex)
            {
                this.RunOnUiThread(() =>
                {
                    Toast.MakeText(this, "Cannot open the location.", ToastLength.Long).Show();
                });
            }
        }

        private void TextViewActivityLocation_OnClick(object sender, EventArgs eventArgs)
        {
            var intent = new Intent(Application.Context, typeof(ActivityLocationsLookup));
            // The "Direction" value is expected back in the result, and OnActivityResult accepts
            // only results carrying "Start".
            intent.PutExtra("Direction", "Start");
            StartActivityForResult(intent, 0);
        }

        private void TextViewActivityLocation_Focus(object sender, EventArgs eventArgs)
        {
            if (TextViewActivityLocation.HasFocus)
            {
                TextViewActivityLocation_OnClick(sender, eventArgs);
            }
        }

        private void TextViewActivityStartDate_OnClick(object sender, EventArgs eventArgs)
        {
            // The time callback keeps the current date and replaces only hour and minute, with
            // seconds set to zero. For example, a start of 14:30 and a picked 09:15 give the same
            // day at 09:15:00.
            var timePickerFragment = TimePickerFragment.NewInstance(delegate (DateTime time)
            {
                activityStartDate = new DateTime(activityStartDate.Year, activityStartDate.Month, activityStartDate.Day, time.Hour, time.Minute, 0);
                TextViewActivityStartDate.Text = activityStartDate.ToString("D") + " " + activityStartDate.ToString("t");
            });
            timePickerFragment.Show(this.FragmentManager, TimePickerFragment.TAG);

            // The date callback keeps the current hour and minute, so the two pickers can answer
            // in either order without overwriting each other's part.
            var datepickerFragment = DatePickerFragment.NewInstance(delegate (DateTime date)
            {
                activityStartDate = new DateTime(date.Year, date.Month, date.Day, activityStartDate.Hour, activityStartDate.Minute, 0);
                TextViewActivityStartDate.Text = activityStartDate.ToString("D") + " " + activityStartDate.ToString("t");
            });
            // Both dialogs are shown in the same click, the date picker after the time picker.
            datepickerFragment.Show(this.FragmentManager, DatePickerFragment.TAG);
        }

        private void TextViewActivityStartDate_Focus(object sender, EventArgs eventArgs)
        {
            if (TextViewActivityStartDate.HasFocus)
            {
                TextViewActivityStartDate_OnClick(sender, eventArgs);
            }
        }

        private void TextViewActivityEndDate_OnClick(object sender, EventArgs eventArgs)
        {
            // Same scheme as the start date: the time callback keeps the date of activityEndDate
            // and the date callback keeps its time.
            var timePickerFragment = TimePickerFragment.NewInstance(delegate (DateTime time)
            {
                activityEndDate = new DateTime(activityEndDate.Year, activityEndDate.Month, activityEndDate.Day, time.Hour, time.Minute, 0);
                TextViewActivityEndDate.Text = activityEndDate.ToString("D") + " " + activityEndDate.ToString("t");
            });
            timePickerFragment.Show(this.FragmentManager, TimePickerFragment.TAG);

            var datepickerFragment = DatePickerFragment.NewInstance(delegate (DateTime date)
            {
                activityEndDate = new DateTime(date.Year, date.Month, date.Day, activityEndDate.Hour, activityEndDate.Minute, 0);
                TextViewActivityEndDate.Text = activityEndDate.ToString("D") + " " + activityEndDate.ToString("t");
            });
            datepickerFragment.Show(this.FragmentManager, DatePickerFragment.TAG);
        }

        private void TextViewActivityEndDate_Focus(object sender, EventArgs eventArgs)
        {
            if (TextViewActivityEndDate.HasFocus)
            {
                TextViewActivityEndDate_OnClick(sender, eventArgs);
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // A cancelled lookup leaves the previous location and text unchanged.
            if ((int)resultCode == (int)Result.Ok)
            {
                // A missing LocationID extra reads as -1 and is ignored by the check below.
                int id = data.GetIntExtra("LocationID", -1);
                string direction = data.GetStringExtra("Direction");
                if (direction != null && id != -1 && direction == "Start")
                {
                    // Set Locations to a new location
                    activityLocation = OrmLocation.Get(id);
                    TextViewActivityLocation.Text = activityLocation.Place + ", " + activityLocation.City + ", " + activityLocation.Country;
                }
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // The menu resource supplies the delete and save items handled in
            // OnOptionsItemSelected.
            MenuInflater.Inflate(Resource.Menu.delete_save_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Intent data = new Intent();

            switch (item.ItemId)
            {
                case Resource.Id.delete:
                    AlertDialog.Builder delete_question_alert = null;

                    string server = dataHolder.Preferences.GetString("Server", null);

                    delete_question_alert = new AlertDialog.Builder(this);
                    delete_question_alert.SetTitle("Delete Activity");
                    delete_question_alert.SetMessage("Are you sure you want to delete the activity?");
                    // The screen closes only when DeleteTripActivity reports success; an exception
                    // thrown here is swallowed and the screen stays open.
                    delete_question_alert.SetPositiveButton("Yes", (senderAlert, args) =>
                    {
                        try
                        {
                            bool success = DeleteTripActivity();
                            if (success)
                            {
                                Finish();
                            }
                        }
                        catch
                        {
                        }
                    });
                    // Choosing No dismisses the dialog without any change.
                    delete_question_alert.SetNegativeButton("No", (senderAlert, args) => { });

                    delete_question_alert.Show();
                    break;
                case Resource.Id.save:
                    // The location's time zone turns the times into UTC, so without a location
                    // the screen stays open with a toast.
                    if (activityLocation == null)
                    {
                        Toast.MakeText(this, "Activity location is missing. Please select a location", ToastLength.Short).Show();
                        break;
                    }
                    // The result is set before saving, so the calling screen receives Ok with an
                    // empty intent once Finish runs.
                    SetResult(Result.Ok, data);
                    SaveTripActivity();
                    Finish();
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Returns true when there is nothing to delete, that is, for a new activity that was never
        /// saved, so the Yes handler just closes the screen.
        /// </summary>
        protected bool DeleteTripActivity()
        {
            bool ret = true;

            AlertDialog.Builder alert = null;

            string server = dataHolder.Preferences.GetString("Server", null);

            if (tripActivity == null)
            {
                return ret;
            }

            try
            {
                NetworkAccess networkAccess = Xamarin.Essentials.Connectivity.NetworkAccess;
                // Deletion needs full internet access as reported by Xamarin.Essentials; any other
                // network state shows an alert and returns false without touching the activity.
                if (networkAccess != NetworkAccess.Internet)
                {
                    alert = new AlertDialog.Builder(this);
                    alert.SetTitle("No Internet");
                    alert.SetMessage("You need an Internet connection to delete the activity. Make sure you have an internet connection and try again");
                    alert.SetPositiveButton("OK", (senderAlert, args) =>
                    {
                    });
                    alert.Show();
                    ret = false;
                }
                else
                {
                    // The trip's dates are recalculated only after the delete call returns without
                    // an exception.
                    TripActivityProcessor.DeleteTripActivity(tripActivity);
                    trip.RecalculateDates();
                    ret = true;
                }
            }
            catch (Exception ex)
            {
                alert = new AlertDialog.Builder(this);
                alert.SetTitle("Delete Failed");
                alert.SetMessage("The activity could not be deleted. Please try again.");
                alert.SetPositiveButton("OK", (senderAlert, args) =>
                {
                });
                alert.Show();
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Needs a non-null activityLocation, which the save menu handler checks before calling.
        /// Creates the activity on first save, stores both the local times and their UTC
        /// conversions, then writes the record and recalculates the trip's dates.
        /// </summary>
        private void SaveTripActivity()
        {
            if (tripActivity == null)
            {
                tripActivity = new TripActivity();
            }

            // The picked times are taken as local times in the location's TimeZone, and
            // LocalWindowsToUTC converts them with that zone.
            DateTime activityStartDateTimeUTC = TimeZoneProcessor.LocalWindowsToUTC(activityStartDate, activityLocation.TimeZone);
            DateTime activityEndDateTimeUTC = TimeZoneProcessor.LocalWindowsToUTC(activityEndDate, activityLocation.TimeZone);

            tripActivity.Description = EditTextActivityDescription.Text;
            tripActivity.LocationID = activityLocation.LocationID;
            // StartDate and EndDate keep the local times shown on screen; the UTC fields hold the
            // converted values.
            tripActivity.StartDate = activityStartDate;
            tripActivity.StartDateUTC = activityStartDateTimeUTC;
            tripActivity.EndDate = activityEndDate;
            tripActivity.EndDateUTC = activityEndDateTimeUTC;
            tripActivity.LastModified = DateTime.UtcNow;
            tripActivity.ModifiedBy = -1;
            // Every save sets SyncStatus to "Pending" and LastModified to the current UTC time,
            // for new and edited activities alike.
            tripActivity.SyncStatus = "Pending";
            tripActivity.TripGUID = trip.TripGUID;
            tripActivity.TripID = trip.TripID;

            OrmTripActivity.Save(tripActivity);

            // RecalculateDates runs after every save, just as it does after a successful delete.
            trip.RecalculateDates();
        }
    }
}

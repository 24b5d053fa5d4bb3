using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using com.welvelor.data;
using com.welvelor.voyage;

namespace Voyage
{
    /// <summary>
    /// Adds a new location: its fields, a type from the location type picker and a time zone from
    /// the time zone picker. Saving uploads it to the service and stores it locally.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ActivityLocationEdit : AppCompatActivity
    {
        private EditText editTextPlace;
        private EditText editTextCity;
        private EditText editTextState;
        private EditText editTextCountry;
        private EditText editTextLatitude;
        private EditText editTextLongitude;
        private TextView textViewLocationType;
        private TextView textViewTimeZone;
        private LocationType locationType;
        private string timeZone;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = "PELRAVEL Travel - New Location";
            SetContentView(Resource.Layout.activity_location_edit);

            editTextPlace = FindViewById<EditText>(Resource.Id.editTextPlace);
            editTextCity = FindViewById<EditText>(Resource.Id.editTextCity);
            editTextState = FindViewById<EditText>(Resource.Id.editTextState);
            editTextCountry = FindViewById<EditText>(Resource.Id.editTextCountry);
            editTextLatitude = FindViewById<EditText>(Resource.Id.editTextLatitude);
            editTextLongitude = FindViewById<EditText>(Resource.Id.editTextLongitude);

            textViewLocationType = FindViewById<TextView>(Resource.Id.textViewLocationType);
            textViewLocationType.Click += (sender, e) => StartActivityForResult(new Intent(Application.Context, typeof(ActivityLocationTypes)), 0);
            textViewTimeZone = FindViewById<TextView>(Resource.Id.textViewTimeZone);
            textViewTimeZone.Click += (sender, e) => StartActivityForResult(new Intent(Application.Context, typeof(ActivityTimeZone)), 0);
        }

        /// <summary>
        /// Both pickers answer here; each result is applied only when its extra is present.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Result.Ok)
            {
                int locationTypeID = data.GetIntExtra("LocationTypeID", -1);
                if (locationTypeID != -1)
                {
                    locationType = OrmLocationType.Get(locationTypeID);
                    textViewLocationType.Text = locationType.LocationTypeName;
                }
                if (data.GetStringExtra("TimeZone") != null)
                {
                    timeZone = data.GetStringExtra("TimeZone");
                    textViewTimeZone.Text = timeZone;
                }
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.action_bar, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == Resource.Id.action_save && SaveLocation())
            {
                Finish();
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// A missing place, type or time zone is toasted and nothing is saved.
        /// </summary>
        private bool SaveLocation()
        {
            string missing = editTextPlace.Text == "" ? "Place" : locationType == null ? "Location type" : timeZone == null ? "Time zone" : null;
            if (missing != null)
            {
                Toast.MakeText(this, missing + " is missing. Please complete the location", ToastLength.Short).Show();
                return false;
            }

            Location location = new Location();
            location.Place = editTextPlace.Text;
            location.City = editTextCity.Text;
            location.State = editTextState.Text;
            location.Country = editTextCountry.Text;
            location.Latitude = editTextLatitude.Text;
            location.Longitude = editTextLongitude.Text;
            location.LocationTypeID = locationType.LocationTypeID;
            location.TimeZone = timeZone;
            try
            {
                // The processor stores the service's copy, which carries the LocationID it gave.
                LocationProcessor.UploadLocation(location);
                return true;
            }
            catch (Exception)
            {
                Toast.MakeText(this, "The location could not be saved. Please try again.", ToastLength.Long).Show();
                return false;
            }
        }
    }
}

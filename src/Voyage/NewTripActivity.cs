/*
 * Collects a name and description for a new trip and saves it when the save menu item is chosen,
 * then opens ActivityTrip for the saved trip and closes itself. The trip field stays null until
 * SaveTrip runs, and the save handler reads its TripGUID only after that.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using com.welvelor.data;
using Com.WelveLor;

namespace Voyage
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class NewTripActivity : AppCompatActivity
    {
        protected Trip trip;

        /// <summary>
        /// Declared as TextView but hold the layout's EditText views; only Text is read.
        /// </summary>
        protected TextView tripNameEditText;
        protected TextView tripDescriptionEditText;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = "Wayfarer Tours - New Trip";
            DataHolder dataHolder = DataHolder.getInstance();
            SetContentView(Resource.Layout.trip_basic);
            tripNameEditText = FindViewById<EditText>(Resource.Id.editTextTripName);
            tripDescriptionEditText = FindViewById<EditText>(Resource.Id.editTextTripDescription);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.trip_basic_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {

            Intent returnIntent = new Intent();
            Intent startIntent;
            switch (item.ItemId)
            {
                case Resource.Id.menuBasicSave:
                    // The Ok result is set before Finish so the caller receives it. The trip
                    // screen is then started with the new trip's GUID under "GUID", the key
                    // ActivityTrip reads.
                    SetResult(Result.Ok, returnIntent);
                    SaveTrip();
                    startIntent = new Intent(this, typeof(ActivityTrip));
                    startIntent.PutExtra("GUID", trip.TripGUID);
                    StartActivity(startIntent);
                    this.Finish();
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        private void SaveTrip()
        {
            // A new Trip is created on every save, so this screen never updates an existing trip.
            // The text is passed as typed, with no check for empty fields.
            trip = new Trip();
            trip.TripName = tripNameEditText.Text;
            trip.TripDescription = tripDescriptionEditText.Text;
            OrmTrip.Save(trip);
        }
    }
}

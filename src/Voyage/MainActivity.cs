using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Location;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V7.App;
using com.welvelor.voyage;
using com.welvelor.UI.Trip;
using Com.WelveLor;

namespace Voyage
{
    /// <summary>
    /// The home screen: the list of pending and upcoming events, and the menu to the other areas.
    /// </summary>
    [Activity(Label = "Voyage", Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class MainActivity : AppCompatActivity
    {
        private ListView homeListView;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = "PELRAVEL Travel";
            SetContentView(Resource.Layout.activity_main);
            homeListView = FindViewById<ListView>(Resource.Id.homeListView);
            ReloadHomeTable();

            // The receiver stores the battery level each time the battery broadcast arrives.
            RegisterReceiver(new MyBroadcastReceiver(this), new IntentFilter(Intent.ActionBatteryChanged));

            // Location updates are asked for once per run, for a registered device with tracking on
            // and privacy off; each fix is checked in by TrackingCallback.
            DataHolder dataHolder = DataHolder.getInstance();
            if (dataHolder.FusedLocationProviderClient == null && dataHolder.Preferences.GetBoolean("TrackingEnabled", false) && !dataHolder.Preferences.GetBoolean("Privacy Enabled", false))
            {
                dataHolder.FusedLocationProviderClient = LocationServices.GetFusedLocationProviderClient(this);
                dataHolder.FusedLocationProviderClient.RequestLocationUpdates(LocationRequest.Create().SetInterval(300000), new TrackingCallback(), Looper.MainLooper);
            }
        }

        /// <summary>
        /// Off the UI thread, uploads the pending legs, stays, activities and vehicles, then syncs the
        /// trips (upload, then the changed ones fetched); the list is rebuilt afterwards on the UI
        /// thread. The processors' own SynchronizeData would return before their work is done.
        /// </summary>
        protected override async void OnResume()
        {
            base.OnResume();
            await Task.Run(() =>
            {
                TripLegProcessor.SyncUploadTripLegs();
                TripAccommodationProcessor.SyncUploadTripAccommodations();
                TripActivityProcessor.SyncUploadTripActivities();
                TripVehicleProcessor.SyncUploadTripVehicles();
                TripProcessor.SyncUploadTrips();
                TripProcessor.FetchUpdatedTripsAsync();
            });
            ReloadHomeTable();
        }

        public void ReloadHomeTable()
        {
            homeListView.Adapter = new HomeAdapter(this, SegmentProcessor.GetNextEvents());
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.main_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.menu_trips:
                    StartActivity(new Intent(this, typeof(TripsActivity)));
                    break;
                case Resource.Id.menu_countries:
                    StartActivity(new Intent(this, typeof(CountriesActivity)));
                    break;
                case Resource.Id.menu_alerts:
                    StartActivity(new Intent(this, typeof(AlertActivity)));
                    break;
                case Resource.Id.menu_settings:
                    StartActivity(new Intent(this, typeof(ActivitySettings)));
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}

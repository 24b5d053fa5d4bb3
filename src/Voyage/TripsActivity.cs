using System.Collections.Generic;
using Android.App;
using Android.OS;
using Android.Widget;
using com.welvelor;
using com.welvelor.data;
using Android.Support.V7.App;
using Android.Views;
using Android.Content;
using Com.WelveLor;

namespace Voyage
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class TripsActivity : AppCompatActivity
    {
        private ListView tripsListView;
        protected List<Trip> tripList;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Title = "PELRAVEL Travel - Trips";

            DataHolder dataHolder = DataHolder.getInstance();
            SetContentView(Resource.Layout.Trips);

            tripsListView = FindViewById<ListView>(Resource.Id.tripsListView);
            tripsListView.ItemClick += OnListItemClick;

            tripList = OrmTrip.GetAll();
            tripsListView.Adapter = new TripAdapter(this, tripList);

        }

        protected override void OnResume()
        {
            base.OnResume();

            tripList = OrmTrip.GetAll();
            tripsListView.Adapter = new TripAdapter(this, tripList);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.new_trip_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            Intent intent;
            switch (item.ItemId)
            {

                case Resource.Id.newTrip:
                    intent = new Intent(this, typeof(NewTripActivity));
                    StartActivity(intent);
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            DataHolder dataHolder = DataHolder.getInstance();
            ListView listView = sender as ListView;
            Trip selectedTrip = tripsListView.GetItemAtPosition(e.Position).Cast<Trip>();
            Intent intent = new Intent(this, typeof(ActivityTrip));
            intent.PutExtra("GUID", selectedTrip.TripGUID);
            StartActivity(intent);
        }
    }
}

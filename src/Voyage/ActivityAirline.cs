/*
 * Shows the airlines held by the shared DataHolder in a searchable list and hands the tapped
 * airline back to the activity that started it. OnCreate binds the list to an AirlineAdapter and
 * connects the toolbar's search view to that adapter's filter. A tap puts the airline's IATA code
 * and name into a result intent and closes the screen, and ActivityFlight reads that result.
 */
using System;
using Android.App;
using Android.Content;
using Android.Widget;
using Android.Support.V7.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Support.V7.Widget;

using com.welvelor;
using com.welvelor.data;
using Com.WelveLor;

namespace Voyage
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ActivityAirline : AppCompatActivity
    {
        // Global variables
        DataHolder dataHolder;
        ListView airlineListView;
        System.Collections.Generic.List<Airline> airlineList;
        AirlineAdapter adapter;

        // Methods
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = "PELRAVEL Travel - Airlines";
            dataHolder = DataHolder.getInstance();

            SetContentView(Resource.Layout.android_activity_listview_toolbar_centered);

            airlineListView = FindViewById<ListView>(Resource.Id.tripsListView);
            airlineListView.ItemClick += OnListItemClick;

            try
            {
                airlineList = dataHolder.AirlineList;

                adapter = new AirlineAdapter(this, airlineList);
                airlineListView.Adapter = adapter;
            }
            catch (Exception ex)
            {
                // If reading the list or building the adapter throws, only the message is written
                // to the console and the screen still opens.
                System.Console.WriteLine(ex.Message);
            }

            Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            toolbar.InflateMenu(Resource.Menu.search_menu);
            toolbar.MenuItemClick += (sender, e) =>
            {
            };

            IMenuItem item = toolbar.Menu.FindItem(Resource.Id.search_action_toolbar);
            Android.Support.V7.Widget.SearchView searchView = item.ActionView.JavaCast<Android.Support.V7.Widget.SearchView>();
            // Each change to the search text is pushed into the adapter's filter, so the rows
            // narrow as the user types.
            searchView.QueryTextChange += (s, e) =>
            {
                adapter.Filter.InvokeFilter(e.NewText);
            };
        }

        /// <summary>
        /// Nothing is inflated here; the search menu is inflated straight into the layout's toolbar
        /// in OnCreate.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            return true;
        }
        protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            string server = dataHolder.Preferences.GetString("Server", null);

            // GetItemAtPosition returns a Java object, so it is cast back to Airline before its
            // fields are read.
            Airline airline = airlineListView.GetItemAtPosition(e.Position).Cast<Airline>();

            // The intent is only handed back through SetResult; the activity it names is not
            // started from here.
            var intent = new Intent(this, typeof(ActivityFlight));
            intent.PutExtra("IATACode", airline.IATACode);
            intent.PutExtra("Airline", airline.Name);
            this.SetResult(Result.Ok, intent);
            this.Finish();
            return;
        }
    }
}

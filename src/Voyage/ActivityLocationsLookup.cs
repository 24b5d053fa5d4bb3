/*
 * Lets the user search for a location by text and returns the chosen one's ID to the activity that
 * started this screen. Typing three or more characters in the toolbar search box starts a
 * one-second timer; when it fires, the search runs on the timer's worker thread through
 * LocationProcessor, and the results go into the adapter on the UI thread. Tapping a row looks the
 * location up in the local store through OrmLocation, requests it by ID if it is missing, then
 * sets an Ok result holding LocationID and Direction and closes the screen. Errors on either path
 * show an alert dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System.Web;
using com.welvelor;
using Android.Support.V7.Widget;
using Android.Views.InputMethods;
using com.welvelor.data;
using com.welvelor.voyage;
using Android.Support.V7.App;
using Android.Locations;
using System.Timers;
using System.Threading;

namespace Voyage
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation=Android.Content.PM.ScreenOrientation.Portrait)]
    public class ActivityLocationsLookup : AppCompatActivity
    {
        private Com.WelveLor.DataHolder dataHolder = null;
        private ListView locationsListView;
        private List<com.welvelor.data.Location> locationList;
        private LocationAdapter adapter;
        /// <summary>
        /// Written on the UI thread by QueryTextChange and read on the timer's thread by
        /// Timer_Elapsed; it holds the last text that started a timer.
        /// </summary>
        protected string searchText = "";
        /// <summary>
        /// Both come from the starting intent: Direction is sent back unchanged with the result,
        /// and LocationType narrows the search when it is not empty.
        /// </summary>
        private string Direction;
        private string LocationType;
        private Android.OS.Handler mHandler;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = "PELRAVEL Travel - Location";
            dataHolder = Com.WelveLor.DataHolder.getInstance();
            SetContentView(Resource.Layout.activity_location_lookup);
            Direction = Intent.GetStringExtra("Direction");
            LocationType = Intent.GetStringExtra("LocationType");
            locationsListView = FindViewById<ListView>(Resource.Id.listViewLocations);
            locationsListView.ItemClick += OnListItemClick;
            mHandler = new Android.OS.Handler();

            try
            {
                locationList = new List<com.welvelor.data.Location>();
                // The adapter starts with an empty list; each search later replaces its _items and
                // reruns its filter.
                adapter = new LocationAdapter(this, new List<LocationSearchJSON>());
                locationsListView.Adapter = adapter;
            }
            catch (Java.Lang.Exception exception)
            {
                System.Console.WriteLine(exception.Message);
            }

            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            toolbar.InflateMenu(Resource.Menu.menu_location_lookup);
            toolbar.MenuItemClick += (sender, e) => {
            };
            // The search box is the SearchView inside the toolbar's action_search item, and its
            // text changes drive the lookup.
            var searchItem = toolbar.Menu.FindItem(Resource.Id.action_search);
            Android.Support.V7.Widget.SearchView searchLocation = searchItem.ActionView.JavaCast<Android.Support.V7.Widget.SearchView>();
            searchLocation.QueryTextChange += QueryTextChange;
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Inflate the menu; this adds items to the action bar if it is present.
            this.MenuInflater.Inflate(Resource.Menu.menu_location, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Opens the location edit screen without waiting for a result; this screen stays
                // open beneath it.
                case Resource.Id.action_addlocation:

                    Intent intent = new Intent(this, typeof(ActivityLocationEdit));
                    StartActivity(intent);

                    return base.OnOptionsItemSelected(item);
    
                default:
                    return base.OnOptionsItemSelected(item);
            }
        }
        private System.Timers.Timer timer;
        /// <summary>
        /// Debounces typing: each change to three or more characters stops the previous timer and
        /// starts a new one-second timer, so typing Lon and then Lond within a second searches only
        /// for Lond.
        /// </summary>
        private void QueryTextChange(object sender, Android.Support.V7.Widget.SearchView.QueryTextChangeEventArgs e)
        {
            // Below three characters the adapter list is emptied and no new timer is started.
            if (e.NewText.Length < 3)
            {
                adapter._items = new List<LocationSearchJSON>();
                adapter.Filter.InvokeFilter("");
                return;
            }
            if (timer != null)
            {
                timer.Stop();
            }

            // System.Timers.Timer raises Elapsed on a thread pool thread, not the UI thread, which
            // is why the search code posts its UI work with RunOnUiThread.
            timer = new System.Timers.Timer();
            timer.Interval = 1000;
            timer.Elapsed += Timer_Elapsed;
            searchText = e.NewText;
            timer.Start();
        }

        /// <summary>
        /// The timer repeats by default, so it is stopped first to make each timer fire only once.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            timer.Stop();
            HandleLocationSearch(searchText, LocationType);
        }

        /// <summary>
        /// Runs on the timer's thread and contains no await, so it runs start to finish there; the
        /// fetch blocks that thread, not the UI.
        /// </summary>
        private async void HandleLocationSearch(String newText, String LocationType)
        {
            List<LocationSearchJSON> locations = null;
            try
            {
                // The dialog created below needs a Looper on this thread; Prepare throws if the
                // thread already has one, as happens when a pool thread is used again, and the
                // empty catch absorbs that.
                Android.OS.Looper.Prepare();
            }
            catch(Exception ex)
            {

            }
            ProgressDialog progressBarDialog = null;
            try
            {
                progressBarDialog = new ProgressDialog(this);
                progressBarDialog.SetMessage("Loading locations...");

                RunOnUiThread(() => {
                    progressBarDialog.Show();
                });

                // A null or empty LocationType searches every type; otherwise the type is passed
                // as a second argument.
                if (LocationType == null || LocationType == "")
                {
                    locations = LocationProcessor.FetchSummaryLocationAsync(newText);
                }
                else
                {
                    locations = LocationProcessor.FetchSummaryLocationAsync(newText, LocationType);
                }
                // The adapter list is replaced on the UI thread, and the filter then refreshes
                // the list view.
                RunOnUiThread(() =>
                {
                    progressBarDialog.Dismiss();
                    adapter._items = locations;
                    adapter.Filter.InvokeFilter(newText);
                });
            }
            catch (Exception e)
            {
                // The progress dialog is dismissed on the UI thread and the adapter keeps its old
                // list before the alert is shown.
                if (progressBarDialog != null)
                {
                    RunOnUiThread(() =>
                    {
                        progressBarDialog.Dismiss();
                    });
                }
                DisplayLocationError("Location Lookup Error", "An error occurred while looking up locations. Please check your Internet connection and try again.");
            }
        }
        protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            ProgressDialog progressBarDialog = null;
            string server = dataHolder.Preferences.GetString("Server", null);
            try
            {
                progressBarDialog = new ProgressDialog(this);
                progressBarDialog.SetMessage("Loading locations...");
                RunOnUiThread(() =>
                {
                    progressBarDialog.Show();
                });
                
                // The tapped row is turned back into the LocationSearchJSON the adapter holds;
                // only its LocationID is used afterwards.
                var locationJson = locationsListView.GetItemAtPosition(e.Position).Cast<LocationSearchJSON>();
                com.welvelor.data.Location location = OrmLocation.Get(locationJson.LocationID);
                // A location already in the local store is used as it is; otherwise it is
                // requested by ID through LocationProcessor, and the value that call returns is
                // not used here.
                if (location == null)
                {
                    LocationProcessor.FetchLocationAsync(locationJson.LocationID);
                }

                RunOnUiThread(() =>
                {
                    progressBarDialog.Dismiss();
                });

                // The result intent carries LocationID and the Direction received at start, so the
                // caller gets back the Direction it sent.
                Intent intData = new Intent(this, typeof(ActivityTripSegment));
                intData.PutExtra("LocationID", locationJson.LocationID);
                intData.PutExtra("Direction", Direction);

                // SetResult comes before Finish so that the result is delivered when this screen
                // closes.
                SetResult(Android.App.Result.Ok, intData);
                Finish();
            }
            catch(Exception ex)
            {
                if (progressBarDialog != null)
                {
                    RunOnUiThread(() =>
                    {
                        progressBarDialog.Dismiss();
                    });
                }
                DisplayLocationError("Location Error", "An error occurred while fetching your location. Please check your Internet connection and try again.");
            }

        }

        /// <summary>
        /// Can be called from any thread: the builder is set up on the caller's thread and only
        /// Show runs on the UI thread; the OK button just closes the dialog.
        /// </summary>
        protected void DisplayLocationError(String title, String message)
        {
            Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(this);
            alert.SetTitle(title);
            alert.SetMessage(message);
            alert.SetPositiveButton("OK", (senderAlert, args) =>
            {

            });

            RunOnUiThread(() =>
            {
                alert.Show();
            });
        }
    }
}

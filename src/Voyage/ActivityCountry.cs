/*
 * Lists every stored country from OrmCountry in a searchable list and returns the tapped one to
 * the activity that asked for it. OnCreate copies the stored countries into a list for a
 * CountryAdapter and connects the toolbar's search view to the adapter's filter. A tap places the
 * country's ISOCode3 value and name in the result and finishes, and ActivityWizardHomeCountry
 * starts this screen for a result and reads both extras.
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
    public class ActivityCountry : AppCompatActivity
    {
        // Global variables
        DataHolder dataHolder;
        ListView countriesListView;
        System.Collections.Generic.List<Country> countryList;
        CountryAdapter adapter;

        private ProgressDialog progressBarDialog;

        // Methods
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = "PELRAVEL Travel - Country";
            dataHolder = DataHolder.getInstance();

            SetContentView(Resource.Layout.android_activity_listview_toolbar_centered);

            countriesListView = FindViewById<ListView>(Resource.Id.tripsListView);
            countriesListView.ItemClick += OnListItemClick;
            Country currentCountry = dataHolder.CurrentCountry;

            try
            {
                // GetAll returns a keyed collection; only its values are copied into a new list,
                // in the order that collection enumerates them.
                countryList = new System.Collections.Generic.List<Country>(OrmCountry.GetAll().Values);

                adapter = new CountryAdapter(this, countryList);
                countriesListView.Adapter = adapter;
            }
            catch (Exception ex)
            {
                // A failure while loading or binding is only logged to the console; the screen
                // still opens.
                System.Console.WriteLine(ex.Message);
            }

            Android.Support.V7.Widget.Toolbar toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);
            toolbar.InflateMenu(Resource.Menu.search_menu);
            toolbar.MenuItemClick += (sender, e) =>
            {
            };

            IMenuItem item = toolbar.Menu.FindItem(Resource.Id.search_action_toolbar);
            Android.Support.V7.Widget.SearchView searchView = item.ActionView.JavaCast<Android.Support.V7.Widget.SearchView>();
            searchView.QueryTextChange += (s, e) =>
            {
                // Every text change re-runs the adapter filter with the whole current query, not
                // just the last typed character.
                adapter.Filter.InvokeFilter(e.NewText);
            };
        }

        /// <summary>
        /// Returns true without inflating anything, because the toolbar already holds the search
        /// menu.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            return true;
        }
        protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            string server = dataHolder.Preferences.GetString("Server", null);

            // The Java object at the tapped position is cast back to Country before its fields are
            // read.
            Country country = countriesListView.GetItemAtPosition(e.Position).Cast<Country>();

            // This intent only carries the result back through SetResult; its target class is not
            // launched.
            var intent = new Intent(this, typeof(ActivityWizardHomeCountry));
            intent.PutExtra("CountryCode", country.ISOCode3);
            intent.PutExtra("CountryName", country.Name);
            this.SetResult(Result.Ok, intent);
            this.Finish();
            return;
        }
    }
}

using System;
using System.Linq;
using Android.App;
using Android.OS;
using Com.WelveLor;
using Android.Widget;
using Android.Support.V7.Widget;
using System.Collections.Generic;
using Android.Content;
using com.welvelor.data;
using com.welvelor;
using Android.Support.V7.App;
using Android.Runtime;
using Java.Lang;
using com.welvelor.voyage;
using System.Threading.Tasks;
using Android.Views;

namespace Voyage
{

    // Code to autocomplete the search bar as you change the text
    public class CountryAdapter : BaseAdapter<Country>, IFilterable
    {
        private List<Country> _originalData;
        private List<Country> _items;
        private readonly Activity context;
        public CountryAdapter(Activity context, List<Country> items)
            : base()
        {
            this.context = context;
            this._items = items;
            this.Filter = new CountryFilter(this);
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override Country this[int position]
        {
            get
            {
                return _items[position];
            }
        }

        public override int Count
        {
            get
            {
                return _items.Count;
            }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            DataHolder dataHolder = DataHolder.getInstance();
            Country obj = _items[position];
            View view = convertView;
            if (view == null) // no view to re-use, create new
                view = context.LayoutInflater.Inflate(Resource.Layout.Countries_Row, null);
            view.FindViewById<TextView>(Resource.Id.textView1).Text = obj.Name;

            return view;
        }

        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();
        }

        public Filter Filter { get; private set; }

        private class CountryFilter : Filter
        {
            private readonly CountryAdapter _adapter;

            public CountryFilter(CountryAdapter adapter)
            {
                _adapter = adapter;
            }

            protected override FilterResults PerformFiltering(ICharSequence constraint)
            {
                var returnObj = new FilterResults();
                var results = new List<Country>();
                if (_adapter._originalData == null)
                    _adapter._originalData = _adapter._items;

                // No constraint filters as the empty text does, so every country is kept.
                if (constraint == null)
                    constraint = new Java.Lang.String("");

                if (_adapter._originalData != null && _adapter._originalData.Any())
                    // Compare constraint to all names lowercased. 
                    // It they are contained they are added to results.
                    results.AddRange(
                        _adapter._originalData.Where(
                            country => country.Name.ToLower().Contains(constraint.ToString().ToLower())));

                    // Nasty piece of .NET to Java wrapping, be careful with this!
                returnObj.Values = FromArray(results.Select(r => r.ToJavaObject<Country>()).ToArray());

                returnObj.Count = results.Count;

                constraint.Dispose();

                return returnObj;
            }

            protected override void PublishResults(ICharSequence constraint, FilterResults results)
            {
                using (var values = results.Values)
                    _adapter._items = values.ToArray<Java.Lang.Object>()
                        .Select(r => r.ToNetObject<Country>()).ToList();

                _adapter.NotifyDataSetChanged();

                // Don't do this and see GREF counts rising
                constraint?.Dispose();
                results.Dispose();
            }
        }


    }


    //END autocomplete code


    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class CountriesActivity : AppCompatActivity
    {
        private DataHolder dataHolder;
        private ListView countriesListView;
        private List<Country> countryList;
        CountryAdapter adapter;
        ProgressDialog progressBarDialog;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Title = "PELRAVEL Travel - Countries";

            dataHolder = DataHolder.getInstance();
            SetContentView(Resource.Layout.Countries);

            countriesListView = FindViewById<ListView>(Resource.Id.countriesListView);
            countriesListView.ItemClick += OnListItemClick;

            Country currentCountry = dataHolder.CurrentCountry;

            try
            {
                countryList = new List<Country>(OrmCountry.GetAll().Values);

                adapter = new CountryAdapter(this, countryList);
                countriesListView.Adapter = adapter;
            }

            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message);
            }



            //START AUTOCOMPLETE
            var toolbar = FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.toolbar);

            // Inflate your menu.
            toolbar.InflateMenu(Resource.Menu.search_menu);

            // Set an OnMenuItemClickListener to handle menu item clicks 
            toolbar.MenuItemClick += (sender, e) =>
            {
            };

            // Get the MenuItem for later interaction            
            var searchItem = toolbar.Menu.FindItem(Resource.Id.search_action_toolbar);
            var searchView = searchItem.ActionView.JavaCast<Android.Support.V7.Widget.SearchView>();
            searchView.QueryTextChange += (s, e) =>
            {
                
                adapter.Filter.InvokeFilter(e.NewText);
            };
            //END AUTOCOMPLETE
        }
        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            return true;
        }

        protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            string server = dataHolder.Preferences.GetString("Server", null);
            Country country = countriesListView.GetItemAtPosition(e.Position).Cast<Country>();
            CountryProfile profile = OrmCountryProfile.Get(country.ISOCode3);

            progressBarDialog = new ProgressDialog(this);
            progressBarDialog.SetCancelable(false);
            progressBarDialog.SetMessage("Loading country profile data...");
            progressBarDialog.Show();
            Task.Run(() => LoadCountryProfile(country,profile));
         }

        async Task LoadCountryProfile(Country country, CountryProfile profile)
        {
            string server = dataHolder.Preferences.GetString("Server", null);
            if (profile == null || profile.ProfileDate < DateTime.UtcNow.AddDays(-10))
            {
                Xamarin.Essentials.NetworkAccess accessType = Xamarin.Essentials.Connectivity.NetworkAccess;

                // No internet - display alert message
                if (accessType != Xamarin.Essentials.NetworkAccess.Internet)
                {
                    RunOnUiThread(() =>
                    {
                        progressBarDialog.Hide();
                        Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(this);
                        alert.SetTitle("No Internet");
                        alert.SetMessage("The country profile could not be downloaded as there was no Internet connection. Please try again later.");
                        alert.SetPositiveButton("OK", (senderAlert, args) => { });

                        RunOnUiThread(() => { alert.Show(); });
                    });
                }

                // Internet access is enabled - download country profile
                else
                {
                    try
                    {
                        AlertProcessor.FetchCountryAlertsAsync(country);
                        CountryProfileProcessor.FetchCountryProfilesAsync(country);

                        RunOnUiThread(() => {
                            progressBarDialog.Hide();
                            Intent newActivity = new Intent(this, typeof(CountryGuideActivity));
                            newActivity.PutExtra("Country", country.ISOCode3);
                            StartActivityForResult(newActivity, 1);
                        });
                        
                    }

                    catch (System.Exception ex)
                    {
                        Console.WriteLine(ex.Message);

                        RunOnUiThread(() =>
                        {
                            progressBarDialog.Hide();
                            Android.Support.V7.App.AlertDialog.Builder alert = new Android.Support.V7.App.AlertDialog.Builder(this);
                            alert.SetTitle("Country profile failed");
                            alert.SetMessage("The country profile could not be downloaded. Please try again later.");
                            alert.SetPositiveButton("OK", (senderAlert, args) => {
                                try
                                {
                                    progressBarDialog.Hide();
                                }

                                catch { }
                            });

                            RunOnUiThread(() => {
                                progressBarDialog.Hide();
                                alert.Show();
                            });
                        });
                    }
                } 
            }

            // Internet not required - use pre-existing cache
            else
            {
                // If online, check for new alerts
                Reachability.Net.XamarinAndroid.Reachability r = new Reachability.Net.XamarinAndroid.Reachability("http://www.bing.com");

                if (r.IsHostReachable(server))
                {
                    try
                    {
                        AlertProcessor.FetchCountryAlertsAsync(country);
                    }

                    catch (System.Exception)
                    {
                        
                    }
                } 

                RunOnUiThread(() =>
                {
                    progressBarDialog.Hide();
                    Intent newActivity = new Intent(this, typeof(CountryGuideActivity));
                    newActivity.PutExtra("Country", country.ISOCode3);
                    StartActivityForResult(newActivity, 1);
                });
            }



        }
    }
}

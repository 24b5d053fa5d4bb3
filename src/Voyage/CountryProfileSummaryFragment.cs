/*
 * Builds the first page of the country guide: a one-sentence description and a grid of every
 * profile data entry for the country. The factory passes only the country code through the
 * arguments. OnCreateView resolves the code in the shared DataHolder, loads the profile by the
 * country's ISOCode3 and fetches that profile's data dictionary. Tapping a grid cell turns the
 * host activity's pager to another page.
 */
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using com.welvelor.data;
using com.welvelor.UI;
using com.welvelor.voyage;
using Android.Support.V4.View;

namespace Voyage
{
    public class CountryProfileSummaryFragment : Android.Support.V4.App.Fragment
    {
        Com.WelveLor.DataHolder dataHolder;

        public CountryProfileSummaryFragment()
        {
        }

        public static CountryProfileSummaryFragment NewInstance(com.welvelor.data.CountryProfile countryProfile)
        {
            CountryProfileSummaryFragment fragment = new CountryProfileSummaryFragment();

            Bundle args = new Bundle();
            args.PutString("Country", countryProfile.CountryCode);
            fragment.Arguments = args;

            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            dataHolder = Com.WelveLor.DataHolder.getInstance();

            var view = inflater.Inflate(Resource.Layout.CountryProfileSummary, container, false);

            string countryCode = Arguments.GetString("Country", "");
            Country country = dataHolder.CountryDictionary[countryCode];

            // The profile is loaded again here because only the country code survives in the
            // arguments.
            CountryProfile countryProfile = OrmCountryProfile.Get(country.ISOCode3);
            Dictionary<string, CountryProfileData> countryProfileDataDictionary = OrmCountryProfileData.GetAll(countryProfile);

            // Without a Characteristics entry, the description view keeps whatever text the layout
            // gives it.
            if (countryProfileDataDictionary.ContainsKey("Characteristics"))
            {
                CountryProfileData characteristics = countryProfileDataDictionary["Characteristics"];
                TextView description = view.FindViewById<TextView>(Resource.Id.description);
                description.Text = CountryProfileProcessor.FirstSentence(characteristics.Value);
            }

            GridView gridView = view.FindViewById<GridView>(Resource.Id.Summary);
            gridView.Adapter = new CountryGuideSummaryAdapter(this.Activity, new List<CountryProfileData>(countryProfileDataDictionary.Values));
            // The hosting activity must be a CountryGuideActivity, or the cast throws. The pager
            // moves to the grid position plus one, so tapping the first cell (position 0) animates
            // to page 1.
            gridView.ItemClick += delegate (object sender, AdapterView.ItemClickEventArgs args)
            {
                CountryGuideActivity countryGuideActivity = (CountryGuideActivity)this.Activity;
                ViewPager viewPager = countryGuideActivity.pager;
                viewPager.SetCurrentItem(args.Position + 1, true);
            };

            return view;
        }
    }
}

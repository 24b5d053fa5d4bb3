using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using com.welvelor.data;
using Com.WelveLor;
using Android.Support.V4.View;
using Android.Support.V4.App;

namespace Voyage
{

    [Activity(MainLauncher = false, Icon = "@drawable/icon", Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class CountryGuideActivity : AppCompatActivity
    {
        private DataHolder dataHolder;
        private Country country;
        private CountryProfile countryProfile;
        private Dictionary<string, CountryProfileData> countryProfileDataDictionary;
        private CountryGuideCardDeckAdapter adapter;
        public ViewPager pager;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.CountryProfile);

            dataHolder = DataHolder.getInstance();
            String iso3 = Intent.GetStringExtra("Country");
            country = dataHolder.CountryDictionary[iso3];
            this.Title = "PELRAVEL Travel - " + country.Name;

            countryProfile = OrmCountryProfile.Get(country.ISOCode3);

            if(countryProfile != null)
            { countryProfileDataDictionary = OrmCountryProfileData.GetAll(countryProfile); }

            // Instantiate the adapter and pass in its Creator object to Widget.Gallery.
            adapter = new CountryGuideCardDeckAdapter(this.SupportFragmentManager, countryProfile, countryProfileDataDictionary);
            pager = (ViewPager)FindViewById(Resource.Id.pager);
            pager.Adapter = adapter;

        }
    }
}

/*
 * Supplies the pages of a country guide pager: page 0 is the country summary, page 1 the alert
 * list, and each later page a flash card for one profile data entry. The page count and titles
 * come from a list copied from the dictionary's values, so every position, including 0 and 1,
 * takes its title from one entry's Category.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using com.welvelor.data;
using Java.Lang;

namespace Voyage
{
    class CountryGuideCardDeckAdapter : FragmentPagerAdapter
    {
        CountryProfile countryProfile;
        private Dictionary<string, CountryProfileData> countryProfileDataDictionary;
        private List<CountryProfileData> countryProfileDataList;

        public CountryGuideCardDeckAdapter(Android.Support.V4.App.FragmentManager fm, CountryProfile countryProfile, Dictionary<string, CountryProfileData> countryProfileDataDictionary) : base(fm)
        {
            this.countryProfile = countryProfile;
            this.countryProfileDataDictionary = countryProfileDataDictionary;
            this.countryProfileDataList = new List<CountryProfileData>(countryProfileDataDictionary.Values);
        }

        public override int Count
        {
            get { return countryProfileDataList.Count; }
        }

        public override Android.Support.V4.App.Fragment GetItem(int position)
        {
            // The list is indexed before the branch. With an empty dictionary, Count is 0 and no
            // page is requested. With one entry, only the summary page exists.
            CountryProfileData countryProfileData = countryProfileDataList[position];
            if (position == 0)
                return CountryProfileSummaryFragment.NewInstance(countryProfile);
            else if(position == 1)
                return CountryProfileAlertFragment.NewInstance(countryProfile, countryProfileData);

            return FlashCardFragment.newInstance(countryProfileData);
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(countryProfileDataList[position].Category);
        }
    }
}

/*
 * Shows the alerts stored for one country and marks each one read as it is displayed. The factory
 * keeps only the country code in the fragment arguments. When the view is built, that code is
 * resolved through the shared DataHolder. The country's alerts are then fetched, each unread one
 * is switched to read and saved, and the list is bound to an AlertAdapter.
 */
using System;

using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using com.welvelor.data;

namespace Voyage
{
    public class CountryProfileAlertFragment : Android.Support.V4.App.Fragment
    {
        ListView alertsListView;
        List<Alert> alertList;
        Com.WelveLor.DataHolder dataHolder;

        public CountryProfileAlertFragment()
        {
        }

        public static CountryProfileAlertFragment NewInstance(com.welvelor.data.CountryProfile countryProfile, com.welvelor.data.CountryProfileData countryProfileData)
        {
            CountryProfileAlertFragment fragment = new CountryProfileAlertFragment();

            Bundle args = new Bundle();
            // Only the code is kept, so the fragment can be recreated from its arguments alone.
            args.PutString("Country", countryProfile.CountryCode);
            fragment.Arguments = args;

            return fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            dataHolder = Com.WelveLor.DataHolder.getInstance();

            var view = inflater.Inflate(Resource.Layout.CountryGuideAlert, container, false);
            alertsListView = view.FindViewById<ListView>(Resource.Id.AlertListView);

            string countryCode = Arguments.GetString("Country", "");
            // This lookup is outside the try block, so an unknown code throws a
            // KeyNotFoundException out of OnCreateView.
            Country country = dataHolder.CountryDictionary[countryCode];

            try
            {
                alertList = OrmAlert.GetByCountry(country);

                foreach (var alert in alertList)
                {
                    // The status is compared as exact text, and alerts that are already read are
                    // not saved again.
                    if(alert.ReadStatus == "UnRead")
                    {
                        alert.ReadStatus = "Read";
                        OrmAlert.Save(alert);
                    }
                }

                alertsListView.Adapter = new AlertAdapter(this.Activity, alertList);
            }
            catch (Exception ex)
            {
                // A failed fetch, save or bind is only logged, and the inflated view is still
                // returned without an adapter.
                Console.WriteLine(ex.Message);
            }

            return view;
        }
    }
}

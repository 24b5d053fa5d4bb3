using System;
using Android.App;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using com.welvelor;
using com.welvelor.data;
using System.Collections.Generic;
using Android.Content;
using Com.WelveLor;

namespace Voyage
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class AlertActivity : AppCompatActivity
    {
        private ListView alertsListView;
        private List<Alert> alertList;
        protected Country currentCountry;
        
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Title =  "PELRAVEL Travel - Alerts";

            DataHolder dataHolder = DataHolder.getInstance();
            SetContentView(Resource.Layout.Alerts);

            alertsListView = FindViewById<ListView>(Resource.Id.alertsListView);
            alertsListView.ItemClick += OnListItemClick;

            currentCountry = dataHolder.CurrentCountry;

            if (currentCountry != null)
            {
                try
                {
                    alertList = OrmAlert.GetByCountry(currentCountry);
                    alertsListView.Adapter = new AlertAdapter(this, alertList);
                }

                catch (System.Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }

            SetAlertsRead();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.alert_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.clearAlerts:
                    ClearAlerts();
                    break;

            }
            return base.OnOptionsItemSelected(item);

        }

        protected void ClearAlerts()
        {
            if (alertList == null)
            {
                return;
            }

            foreach (Alert a in alertList)
            {
                a.ReadStatus = "Cleared";
                OrmAlert.Save(a);

                alertList = OrmAlert.GetByCountry(currentCountry);
                alertsListView.Adapter = new AlertAdapter(this, alertList);
            }
        }

        protected void SetAlertsRead()
        {
            if (alertList != null)
            {
                foreach (Alert a in alertList)
                {
                    a.ReadStatus = "Read";
                    OrmAlert.Save(a);
                }
            }
        }

        protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            DataHolder dataHolder = DataHolder.getInstance();
            ListView listView = sender as ListView;
        }
    }

    public class AlertAdapter : BaseAdapter<Alert>
    {
        List<Alert> items;
        Activity context;
        public AlertAdapter(Activity context, List<Alert> items) : base()
        {
            this.context = context;
            this.items = items;
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override Alert this[int position]
        {
            get { return items[position]; }
        }


        public override int Count
        {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            DataHolder dataHolder = DataHolder.getInstance();
            Alert item = items[position];
            View view = convertView;
            if (view == null) // no view to re-use, create new
                view = context.LayoutInflater.Inflate(Resource.Layout.Alerts_Row, null);

            TextView location = view.FindViewById<TextView>(Resource.Id.textView1);

            try
            {
                Boolean unread = (item.ReadStatus == "UnRead");
                Country country = dataHolder.CountryDictionary[item.Country];

                if (item.LocationType == "Country")
                {
                    location.Text = country.Name;
                }

                else if (item.LocationType == "State")
                {
                    location.Text = item.State + ", " + country.Name;
                }

                else
                {
                    location.Text = item.City + ", " + item.State + ", " + country.Name;
                }

                if (item.ReadStatus == "UnRead") { location.Text += " (New)"; }
            }

            catch(Exception)
            {
                location.Text = "Unknown";
            }

            view.FindViewById<TextView>(Resource.Id.textView3).Text = item.ShortVersion;
            view.FindViewById<TextView>(Resource.Id.textView4).Text = DateHelper.DateAsDays((DateTime)item.AlertDateTime);

            ImageView image = view.FindViewById<ImageView>(Resource.Id.imageView1);

            if (item.Severity == null || item.Severity == 1)
            {
                image.SetImageResource(Resource.Drawable.FATALICON_image); 
            }
            else
            {
                image.SetImageResource(Resource.Drawable.WARNINGICON_image);
            }

            return view;
        }
    }
}

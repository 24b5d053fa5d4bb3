/*
 * Adapter that renders a list of Trip objects as rows of the custom_trip_list layout, showing
 * start date, name, description, status and a fixed globe icon.
 */
using System.Collections.Generic;
using Android.Widget;
using Android.Views;
using Android.App;

using com.welvelor.data;
using Com.WelveLor;

namespace Voyage
{
    public class TripAdapter : BaseAdapter<Trip>
    {
        private List<Trip> items;
        private Activity context;

        public TripAdapter(Activity context, List<Trip> items) 
        {
            this.context = context;
            // Keeps a reference to the caller's list rather than a copy, so later changes to that
            // list show up in Count and GetView.
            this.items = items;
        }
            
        public override long GetItemId(int position)
        {
            // A row's ID is just its position, so IDs do not stay with a trip if the list changes.
            return position;
        }

        public override Trip this[int position]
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
            
            Trip trip = items[position];
            View view = convertView;
            if (view == null) // no view to re-use, create new
            {
                // Inflated without a parent. Recycled views skip this step and are refilled below,
                // so every field is set on every call.
                view = context.LayoutInflater.Inflate(Resource.Layout.custom_trip_list, null);
            }

            TextView dateEditText = view.FindViewById<TextView>(Resource.Id.dateEditText) as TextView;
            if (trip.StartDate.HasValue)
            {
                // "D" is the long date pattern of the current culture; a trip without a start date
                // shows "N/A".
                dateEditText.Text = trip.StartDate.Value.ToString("D");
            }
            else
            {
                dateEditText.Text = "N/A";
            }

            TextView nameEditText = view.FindViewById<TextView>(Resource.Id.nameEditText) as TextView;
            nameEditText.Text = trip.TripName;

            TextView descriptionEditText = view.FindViewById<TextView>(Resource.Id.descriptionEditText) as TextView;
            descriptionEditText.Text = trip.TripDescription;

            TextView statusEditText = view.FindViewById<TextView>(Resource.Id.statusEditText) as TextView;
            statusEditText.Text = trip.TripStatus;

            ImageView picture = view.FindViewById<ImageView>(Resource.Id.imageView) as ImageView;
            picture.SetImageResource(Resource.Drawable.globe_icon);
            
            return view;
        }
    }
}

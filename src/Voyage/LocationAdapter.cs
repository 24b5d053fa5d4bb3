using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using com.welvelor.data;

namespace Voyage
{
    /// <summary>
    /// Rows of the location lookup. The lookup sets _items to the service's hits and runs the
    /// filter, which publishes them as they are: the service has already matched the text.
    /// </summary>
    public class LocationAdapter : BaseAdapter<LocationSearchJSON>, IFilterable
    {
        public List<LocationSearchJSON> _items;
        private Activity context;

        public LocationAdapter(Activity context, List<LocationSearchJSON> items)
        {
            this.context = context;
            _items = items;
            Filter = new LocationFilter(this);
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override LocationSearchJSON this[int position]
        {
            get { return _items[position]; }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            LocationSearchJSON item = _items[position];
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.layout_spinner_item, null);
            // Shown as "Place, City, Country", the form the trip segment screen uses.
            view.FindViewById<TextView>(Resource.Id.spinnerItemText).Text = item.Place + ", " + item.City + ", " + item.Country;
            return view;
        }

        public Filter Filter { get; private set; }

        private class LocationFilter : Filter
        {
            readonly LocationAdapter _adapter;
            public LocationFilter(LocationAdapter adapter)
            {
                _adapter = adapter;
            }

            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                return new FilterResults();
            }

            protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
            {
                _adapter.NotifyDataSetChanged();
            }
        }
    }
}

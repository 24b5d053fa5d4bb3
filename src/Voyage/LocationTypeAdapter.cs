using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using com.welvelor;
using com.welvelor.data;

namespace Voyage
{
    /// <summary>
    /// Rows of the location type picker with a name filter; _items holds the rows shown now,
    /// _originalData the full list.
    /// </summary>
    public class LocationTypeAdapter : BaseAdapter<LocationType>, IFilterable
    {
        List<LocationType> _originalData;
        List<LocationType> _items;
        private Activity context;

        public LocationTypeAdapter(Activity context, List<LocationType> items)
        {
            this.context = context;
            _items = items;
            Filter = new LocationTypeFilter(this);
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override LocationType this[int position]
        {
            get { return _items[position]; }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.layout_spinner_item, null);
            view.FindViewById<TextView>(Resource.Id.spinnerItemText).Text = _items[position].LocationTypeName;
            return view;
        }

        public Filter Filter { get; private set; }

        private class LocationTypeFilter : Filter
        {
            readonly LocationTypeAdapter _adapter;
            public LocationTypeFilter(LocationTypeAdapter adapter)
            {
                _adapter = adapter;
            }

            /// <summary>
            /// Case-insensitive substring match on the name, always against the full list.
            /// </summary>
            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                if (_adapter._originalData == null)
                    _adapter._originalData = _adapter._items;
                string text = constraint.ToString().ToLower();
                var filteredResults = _adapter._originalData.Where(t => t.LocationTypeName.ToLower().Contains(text)).ToList();
                FilterResults returnObj = new FilterResults();
                returnObj.Values = Java.Lang.Object.FromArray(filteredResults.Select(r => r.ToJavaObject()).ToArray());
                returnObj.Count = filteredResults.Count;
                return returnObj;
            }

            protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
            {
                _adapter._items = results.Values.ToArray<Java.Lang.Object>()
                    .Select(r => r.ToNetObject<LocationType>()).ToList();
                _adapter.NotifyDataSetChanged();
            }
        }
    }
}

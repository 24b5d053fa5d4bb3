/*
 * Supplies airline rows to an Android list and lets the rows be narrowed by typed text. The
 * adapter serves rows from _items. Its AirlineFilter searches airline names in the first list it
 * saw, then replaces _items with the matches and tells the list to redraw. Filter results cross
 * the Java boundary as wrapped objects: PerformFiltering wraps each airline with ToJavaObject, and
 * PublishResults unwraps them with ToNetObject.
 */
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using com.welvelor;

namespace Voyage
{
    public class AirlineAdapter : BaseAdapter<com.welvelor.data.Airline>, IFilterable
    {
        /// <summary>
        /// The full list, taken from _items the first time a filter runs, so every later search
        /// covers all airlines rather than only the last matches.
        /// </summary>
        List<com.welvelor.data.Airline> _originalData;
        /// <summary>
        /// The rows shown now. Filtering replaces this list, which changes Count and what each
        /// position returns.
        /// </summary>
        List<com.welvelor.data.Airline> _items;
        private Activity context;

        public AirlineAdapter(Activity context, List<com.welvelor.data.Airline> items)
        {
            this.context = context;
            _items = items;
            Filter = new AirlineFilter(this);
        }

        public override long GetItemId(int position)
        {
            // The id is just the row position, so it shifts when a filter changes the rows.
            return position;
        }

        public override com.welvelor.data.Airline this[int position]
        {
            get { return _items[position]; }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var dataHolder = Com.WelveLor.DataHolder.getInstance();
            com.welvelor.data.Airline item = _items[position];
            View view = convertView;
            if (view == null) // no view to re-use, create new
                view = context.LayoutInflater.Inflate(Resource.Layout.layout_airline_item, null);

            // The row reads like "(BA) British Airways".
            view.FindViewById<TextView>(Resource.Id.airlineItemText).Text = "(" + item.IATACode + ") " + item.Name;

            return view;
        }

        public Filter Filter { get; private set; }

        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();
        }

        private class AirlineFilter : Filter
        {
            readonly AirlineAdapter _adapter;
            public AirlineFilter(AirlineAdapter adapter)
            {
                _adapter = adapter;
            }

            /// <summary>
            /// Android's Filter runs this off the UI thread and passes the result to
            /// PublishResults. Matching is a case-insensitive substring test on the name: the text
            /// "air" keeps "British Airways", because the lowered name contains it.
            /// </summary>
            protected override FilterResults PerformFiltering(Java.Lang.ICharSequence constraint)
            {
                FilterResults returnObj = new FilterResults();
                List<com.welvelor.data.Airline> filteredResults = new List<com.welvelor.data.Airline>();

                if (_adapter._originalData == null)
                    _adapter._originalData = _adapter._items;

                // No constraint filters as the empty text does, so every airline is kept.
                if (constraint == null) constraint = new Java.Lang.String("");

                if (_adapter._originalData != null && _adapter._originalData.Any())
                {
                    filteredResults.AddRange(_adapter._originalData.Where(delegate (com.welvelor.data.Airline Airline)
                    {
                        return Airline.Name.ToLower().Contains(constraint.ToString().ToLower());
                    }));
                }

                // Nasty piece of .NET to Java wrapping, be careful with this!
                returnObj.Values = Java.Lang.Object.FromArray(filteredResults.Select(r => r.ToJavaObject()).ToArray());
                // Gives count 0 with an empty array when nothing matches or the list is empty.
                returnObj.Count = filteredResults.Count;

                constraint.Dispose();

                return returnObj;
            }

            protected override void PublishResults(Java.Lang.ICharSequence constraint, FilterResults results)
            {
                using (var values = results.Values)
                    _adapter._items = values.ToArray<Java.Lang.Object>()
                        .Select(r => r.ToNetObject<com.welvelor.data.Airline>()).ToList();

                _adapter.NotifyDataSetChanged();

                // Don't do this and see GREF counts rising
                constraint?.Dispose();
                results.Dispose();
            }
        }
    }
}

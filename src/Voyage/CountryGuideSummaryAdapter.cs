using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using com.welvelor.data;
using com.welvelor.voyage;

namespace Voyage
{
    /// <summary>
    /// Tiles of the country guide's topic grid: one per profile entry after the Summary page the
    /// grid sits on, with the category's icon and heading. Tile N is page N + 1 of the deck.
    /// </summary>
    public class CountryGuideSummaryAdapter : BaseAdapter<CountryProfileData>
    {
        List<CountryProfileData> _items;
        private Activity context;

        public CountryGuideSummaryAdapter(Activity context, List<CountryProfileData> items)
        {
            this.context = context;
            _items = items.GetRange(1, items.Count - 1);
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override CountryProfileData this[int position]
        {
            get { return _items[position]; }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            CountryProfileData item = _items[position];
            View view = convertView ?? context.LayoutInflater.Inflate(Resource.Layout.CountryGuideSummaryItem, null);
            view.FindViewById<ImageView>(Resource.Id.categoryIcon).SetImageResource(CountryProfileProcessor.GetCategoryIcon(view, item));
            view.FindViewById<TextView>(Resource.Id.categoryHeader).Text = CountryProfileProcessor.GetCategoryHeader(item);
            return view;
        }
    }
}

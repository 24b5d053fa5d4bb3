/*
 * Shows each flight of a booking as a row with its departure and arrival airports and scheduled
 * times. The items are fixed when the adapter is built. For every row, GetView looks up each
 * airport by its code, then that airport's location, and writes the code in brackets followed by
 * the place name.
 */
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Voyage
{
    public class FlightInfoAdapter : BaseAdapter<com.welvelor.data.FlightInfo>
    {
        List<com.welvelor.data.FlightInfo> items;
        private Activity context;

        public FlightInfoAdapter(Activity context, List<com.welvelor.data.FlightInfo> items)
        {
            this.context = context;
            this.items = items;
        }

        public override long GetItemId(int position)
        {
            // Ids are positions; this adapter never replaces its list.
            return position;
        }

        public override com.welvelor.data.FlightInfo this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var dataHolder = Com.WelveLor.DataHolder.getInstance();
            com.welvelor.data.FlightInfo item = items[position];
            View view = convertView;
            if (view == null) // no view to re-use, create new
                view = context.LayoutInflater.Inflate(Resource.Layout.layout_booking_list_flight_info, null);

            // The airport code must resolve to an airport that has a location, because both
            // results are read without a null check and a miss throws here.
            var departureAirport = com.welvelor.data.OrmAirport.Get(item.DepartureAirport);
            var departureAirportLocation = com.welvelor.data.OrmLocation.Get(departureAirport.LocationID);
            var departureAirportLabel = view.FindViewById<TextView>(Resource.Id.departureAirport);
            departureAirportLabel.Text = "(" + item.DepartureAirport + ") " + departureAirportLocation.Place;
            var departureDateTimeLabel = view.FindViewById<TextView>(Resource.Id.departureDateTime);
            // Date and time go on two lines, each in the current culture's short pattern ("d" and
            // "t").
            departureDateTimeLabel.Text = item.ScheduledDepartureDate.ToString("d") + "\n" + item.ScheduledDepartureDate.ToString("t");

            // The arrival side uses the same two lookups as the departure side.
            var arrivalAirport = com.welvelor.data.OrmAirport.Get(item.ArrivalAirport);
            var arrivalAirportLocation = com.welvelor.data.OrmLocation.Get(arrivalAirport.LocationID);
            var arrivalAirportLabel = view.FindViewById<TextView>(Resource.Id.arrivalAirport);
            arrivalAirportLabel.Text = "(" + item.ArrivalAirport + ") " + arrivalAirportLocation.Place;
            var arrivalDateTimeLabel = view.FindViewById<TextView>(Resource.Id.arrivalDateTime);
            arrivalDateTimeLabel.Text = item.ScheduledArrivalDate.ToString("d") + "\n" + item.ScheduledArrivalDate.ToString("t");

            return view;
        }
    }
}

/*
 * Flattens trip segment parts grouped by date into one sectioned list: each date key yields a
 * header row followed by one row per SegmentPart under it. GetItem, GetItemViewType and GetView
 * all map a flat position by walking the keys in order and subtracting each block's size. The
 * constructor builds the header texts in that same order, so the i-th header matches the i-th key.
 * Part rows are filled by type-specific display methods that look up the part's Location and, for
 * trip legs, an icon chosen from the travel type.
 */
using System;
using System.Collections.Generic;
using Android.Widget;
using Android.Views;
using Android.App;

using com.welvelor;
using com.welvelor.data;
using com.welvelor.voyage;
using com.welvelor.UI.Trip;
using Com.WelveLor;

namespace Voyage
{
    public class TripSegmentAdapter : BaseAdapter
    {
        /// <summary>
        /// Keys are section dates; the adapter reads this dictionary directly, so it holds the
        /// caller's instance, not a copy.
        /// </summary>
        private Dictionary<DateTime, List<SegmentPart>> items;

        private Activity context;
        /// <summary>
        /// Second adapter that holds only the header strings and renders them with the
        /// custom_trip_segment_header layout.
        /// </summary>
        private ArrayAdapter<string> headers;

        public TripSegmentAdapter(Activity context, Dictionary<DateTime, List<SegmentPart>> items)
        {
            this.context = context;
            headers = new ArrayAdapter<string>(context, Resource.Layout.custom_trip_segment_header);
            this.items = items;

            // Headers are added in key enumeration order, the same order the position walk uses,
            // which keeps header index i aligned with the i-th date.
            if (items != null && items.Keys != null)
            {
                List<DateTime> keysCopy = new List<DateTime>(items.Keys);
                foreach(DateTime dt in keysCopy)
                {
                    headers.Add(dt.ToLongDateString());
                }
            }
        }

        /// <summary>
        /// IDs equal positions, so they shift whenever the date blocks change.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override Java.Lang.Object GetItem(int position)
        {
            int positionCopy = position;
            // Walks the date blocks, each made of one header plus its parts. Example with date A
            // (2 parts) and date B (1 part): position 4 is past A's block of 3, becomes 1 within
            // B, and returns B's part 0. Position 3 becomes 0 and returns date B itself.
            foreach (DateTime dateTime in items.Keys)
            {
                List<SegmentPart> segmentParts = items[dateTime];
                int length = segmentParts.Count + 1;
                if (position == 0)
                {
                    // Header rows return the date itself, wrapped as a Java object so it can pass
                    // through the adapter API.
                    return dateTime.ToJavaObject();
                }
                else if (position < length)
                {
                    return segmentParts[position-1].ToJavaObject();
                }
                position -= length;
            }
            // A position past the last block returns null.
            return null;
        }

        public override int Count
        {
            get
            {
                // Sums one header plus the part count for each date; the A (2) and B (1) example
                // gives 3 + 2 = 5 rows.
                int length = 0;
                foreach(KeyValuePair<DateTime, List<SegmentPart>> kv in items)
                {
                    // Add 1 to length for each header
                    length += 1;
                    // Add the count of the segment parts
                    length += kv.Value.Count;
                }
                
                return length;
            }
        }

        private const int TypeSectionHeader = 0;

        public override int ViewTypeCount
        {
            get
            {
                // Reserves one type for headers plus one per date key, so an empty dictionary
                // still reports 1.
                return 1 + items.Keys.Count;
            }
        }

        public override int GetItemViewType(int position)
        {
            // Uses the same block walk as GetItem. Header positions report TypeSectionHeader (0),
            // part positions report index, which is 1 here, and positions past the end report -1.
            int index = 1;  // Skip 0, reserved for headers
            foreach (DateTime dateTime in items.Keys)
            {
                List<SegmentPart> segmentParts = items[dateTime];
                int length = segmentParts.Count + 1;
                if (position == 0)
                {
                    return TypeSectionHeader;
                }
                else if (position < length)
                {
                    return index;
                }
                position -= length;
            }
            return -1;
        }

        public override bool AreAllItemsEnabled()
        {
            return false;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            DataHolder dataHolder = DataHolder.getInstance();
            View view = convertView;
            if (view == null)
            {
                // One segment layout is inflated or reused for part rows; header rows are handed
                // to the header adapter instead.
                view = context.LayoutInflater.Inflate(Resource.Layout.custom_trip_segment, null);
            }

            int i = 0;
            foreach (DateTime dateTime in items.Keys)
            {
                List<SegmentPart> segmentParts = items[dateTime];
                int length = segmentParts.Count + 1;
                if (position == 0)
                {
                    // i counts the blocks walked so far, so it indexes the header built for the
                    // current date.
                    return headers.GetView(i, convertView, parent);
                }
                else if (position < length)
                {
                    SegmentPart segmentPart = segmentParts[position - 1];
                    DisplaySegmentParts(view, segmentPart);
                    return view;
                }
                position -= length;
                i++;
            }
          
            // A position past the last block returns the segment view without filling it.
            return view;
        }

        protected void DisplaySegmentParts(View view, SegmentPart segmentPart)
        {
            // Chooses the display method by the runtime type of TripSegement; a segment of any
            // other type leaves the row as it was.
            if(segmentPart.TripSegement is TripLeg)
            {
                DisplayTripLeg(view, segmentPart);
            }
            else if(segmentPart.TripSegement is TripAccommodation)
            {
                DisplayTripAccommodation(view, segmentPart);
            }
            else if (segmentPart.TripSegement is TripVehicle)
            {
                DisplayTripVehicle(view, segmentPart);
            }
            else if (segmentPart.TripSegement is TripActivity)
            {
                DisplayTripActivity(view, segmentPart);
            }
        }

        protected void DisplayTripLeg(View view, SegmentPart segmentPart)
        {
            ImageView transportationIcon = view.FindViewById<ImageView>(Resource.Id.transportationIcon);
            TextView segmentTypeLabel = view.FindViewById<TextView>(Resource.Id.segementTypeLabel);
            TextView segmentLabel = view.FindViewById<TextView>(Resource.Id.segmentLabel);
            TextView segmentLocality = view.FindViewById<TextView>(Resource.Id.segmentLocality);
            TextView dateEditText = view.FindViewById<TextView>(Resource.Id.dateEditText);

            TripLeg tripLeg = (TripLeg)segmentPart.TripSegement;
            // Only trip legs get a computed icon; the other segment kinds each use one fixed
            // drawable.
            int resourceID = GetTripSegmentImage(segmentPart, tripLeg);
            transportationIcon.SetImageResource(resourceID);

            // The part's location is looked up on every bind. Every branch below sets all three
            // labels, so a reused row keeps no text from an earlier segment.
            Location location = OrmLocation.Get(segmentPart.LocationID);
            if (location != null)
            {
                // SegmentType "Start" means departure, and any other value is shown as arrival.
                // Times use 24-hour HH:mm, e.g. 14:05 gives "14:05 - Departure".
                if (segmentPart.SegmentType == "Start")
                {
                    segmentTypeLabel.Text = segmentPart.EventDateTime.ToString("HH:mm") + " - Departure";
                }
                else
                {
                    segmentTypeLabel.Text = segmentPart.EventDateTime.ToString("HH:mm") + " - Arrival";
                }
                segmentLabel.Text = location.Place;
                segmentLocality.Text = location.City + ", " + location.Country;
            }
            else
            {
                segmentTypeLabel.Text = "";
                segmentLabel.Text = "Location not found";
                segmentLocality.Text = "";
            }
        }

        protected void DisplayTripAccommodation(View view, SegmentPart segmentPart)
        {
            ImageView transportationIcon = view.FindViewById<ImageView>(Resource.Id.transportationIcon);
            TextView segmentTypeLabel = view.FindViewById<TextView>(Resource.Id.segementTypeLabel);
            TextView segmentLabel = view.FindViewById<TextView>(Resource.Id.segmentLabel);
            TextView segmentLocality = view.FindViewById<TextView>(Resource.Id.segmentLocality);
            TextView dateEditText = view.FindViewById<TextView>(Resource.Id.dateEditText);

            TripAccommodation tripAccommodation = (TripAccommodation)segmentPart.TripSegement;

            transportationIcon.SetImageResource(Resource.Drawable.hotel_icon);

            Location location = OrmLocation.Get(segmentPart.LocationID);
            if (location != null)
            {
                // "Start" is the check-in time; any other SegmentType is shown as check-out.
                if (segmentPart.SegmentType == "Start")
                {
                    segmentTypeLabel.Text = segmentPart.EventDateTime.ToString("HH:mm") + " - Check In";
                }
                else
                {
                    segmentTypeLabel.Text = segmentPart.EventDateTime.ToString("HH:mm") + " - Check Out";
                }
                segmentLabel.Text = location.Place;
                segmentLocality.Text = location.City + ", " + location.Country;
            }
            else
            {
                segmentTypeLabel.Text = "";
                segmentLabel.Text = "Location not found";
                segmentLocality.Text = "";
            }
        }

        protected void DisplayTripVehicle(View view, SegmentPart segmentPart)
        {
            ImageView transportationIcon = view.FindViewById<ImageView>(Resource.Id.transportationIcon);
            TextView segmentTypeLabel = view.FindViewById<TextView>(Resource.Id.segementTypeLabel);
            TextView segmentLabel = view.FindViewById<TextView>(Resource.Id.segmentLabel);
            TextView segmentLocality = view.FindViewById<TextView>(Resource.Id.segmentLocality);
            TextView dateEditText = view.FindViewById<TextView>(Resource.Id.dateEditText);

            TripVehicle tripVehicle = (TripVehicle)segmentPart.TripSegement;

            transportationIcon.SetImageResource(Resource.Drawable.rental_car_icon);

            Location location = OrmLocation.Get(segmentPart.LocationID);
            if (location != null)
            {
                // "Start" marks the pick-up; every other SegmentType is labelled as drop-off.
                if (segmentPart.SegmentType == "Start")
                {
                    segmentTypeLabel.Text = segmentPart.EventDateTime.ToString("HH:mm") + " - Pick Up";
                }
                else
                {
                    segmentTypeLabel.Text = segmentPart.EventDateTime.ToString("HH:mm") + " - Drop Off";
                }
                segmentLabel.Text = location.Place;
                segmentLocality.Text = location.City + ", " + location.Country;
            }
            else
            {
                segmentTypeLabel.Text = "";
                segmentLabel.Text = "Location not found";
                segmentLocality.Text = "";
            }
        }

        protected void DisplayTripActivity(View view, SegmentPart segmentPart)
        {
            ImageView transportationIcon = view.FindViewById<ImageView>(Resource.Id.transportationIcon);
            TextView segmentTypeLabel = view.FindViewById<TextView>(Resource.Id.segementTypeLabel);
            TextView segmentLabel = view.FindViewById<TextView>(Resource.Id.segmentLabel);
            TextView segmentLocality = view.FindViewById<TextView>(Resource.Id.segmentLocality);
            TextView dateEditText = view.FindViewById<TextView>(Resource.Id.dateEditText);

            TripActivity tripActivity = (TripActivity)segmentPart.TripSegement;

            transportationIcon.SetImageResource(Resource.Drawable.camera_icon);

            Location location = OrmLocation.Get(segmentPart.LocationID);
            if (location != null)
            {
                // Activities label "Start" parts as Start and all others as End, with the same
                // HH:mm time prefix.
                if (segmentPart.SegmentType == "Start")
                {
                    segmentTypeLabel.Text = segmentPart.EventDateTime.ToString("HH:mm") + " - Start";
                }
                else
                {
                    segmentTypeLabel.Text = segmentPart.EventDateTime.ToString("HH:mm") + " - End";
                }
                segmentLabel.Text = location.Place;
                segmentLocality.Text = location.City + ", " + location.Country;
            }
            else
            {
                segmentTypeLabel.Text = "";
                segmentLabel.Text = "Location not found";
                segmentLocality.Text = "";
            }
        }

        /// <summary>
        /// Maps the leg's travel type to a drawable by exact, case-sensitive name matches. A
        /// missing type, a type with ID 0 and any unmatched name all get the generic transport
        /// icon.
        /// </summary>
        protected int GetTripSegmentImage(SegmentPart segmentPart, TripLeg tripLeg)
        {
            // Every branch below assigns a drawable, so the -1 start value is never returned.
            int resourceID = -1;
            TravelType travelType = OrmTravelType.Get(tripLeg.TravelTypeID);
            if(travelType == null || travelType.TravelTypeID == 0)
            {
                resourceID = Resource.Drawable.transport_icon;
            }
            else if (travelType.TravelTypeName == "Commercial Flight" || travelType.TravelTypeName == "Private Jet" || travelType.TravelTypeName == "Charter Flight")
            {
                // Flights choose the icon's direction by part: a "Start" part gets the
                // right-facing icon, any other part the left-facing one.
                if (segmentPart.SegmentType == "Start")
                {
                    resourceID = Resource.Drawable.flight_icon_right;
                }
                else
                {
                    resourceID = Resource.Drawable.flight_icon_left;
                }
            }
            else if (travelType.TravelTypeName == "Train")
            {
                resourceID = Resource.Drawable.train_icon;
            }
            else if (travelType.TravelTypeName == "Car" || travelType.TravelTypeName == "Limousine" || travelType.TravelTypeName == "Taxi")
            {
                resourceID = Resource.Drawable.rental_car_icon;
            }
            else if (travelType.TravelTypeName == "Helicopter")
            {
                resourceID = Resource.Drawable.helicopter_icon;
            }
            else if (travelType.TravelTypeName == "Bicycle")
            {
                resourceID = Resource.Drawable.camera_icon;
            }
            else if (travelType.TravelTypeName == "Ferry" || travelType.TravelTypeName == "Ship")
            {
                resourceID = Resource.Drawable.cruise_icon;
            }
            else
            {
                resourceID = Resource.Drawable.transport_icon;
            }
            return resourceID;
        }
    }
}

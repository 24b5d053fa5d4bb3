/*
 * Drives the home list, where each row is either a SegmentPart (the start or end of a TripLeg,
 * TripAccommodation, TripVehicle or TripActivity) or a plain message string. GetView stores the
 * row's widgets in shared fields and then calls DisplaySegmentParts, whose display methods read
 * those fields. Those methods must therefore run only right after GetView has set the fields for
 * the same view. For legs and accommodations, the row buttons send an action through a trip
 * processor on a background task. The result is shown in a toast on the UI thread, and success
 * asks MainActivity to reload the table.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Voyage
{
    public class HomeAdapter : BaseAdapter<object>
    {
        List<object> items;
        /// <summary>
        /// The hosting activity, also used to post toasts and other UI work back to the main thread
        /// after background actions.
        /// </summary>
        private Activity context;
        /// <summary>
        /// These widget fields point at the row GetView bound last, and every display method writes
        /// through them.
        /// </summary>
        private ImageView imageIcon;
        private TextView textViewTitle;
        private TextView textViewBody;
        private TextView textViewBody2;
        private Button buttonAction;
        private Button buttonActionDeviate;
        /// <summary>
        /// Fetched once here; the display methods read TravellerSettings from it on every bind.
        /// </summary>
        private Com.WelveLor.DataHolder dataHolder;
        private MainActivity activity;
        // The item each row view shows now, so the buttons of a reused view act on it.
        private Dictionary<View, object> rowItems = new Dictionary<View, object>();

        public HomeAdapter(Activity context, List<object> items)
        {
            this.context = context;
            this.items = items;
            // The context must be a MainActivity, or this cast throws. It is used to reload the
            // home table after an action succeeds.
            this.activity = (MainActivity)context;
            dataHolder = Com.WelveLor.DataHolder.getInstance();
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override object this[int position]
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
            var item = items[position];
            View view = convertView;
            if (view == null) // no view to re-use, create new
                view = context.LayoutInflater.Inflate(Resource.Layout.layout_home_list_item, null);

            // Keys are the row views themselves, so the map holds one entry per inflated view, not
            // one per item.
            rowItems[view] = item;
            imageIcon = view.FindViewById<ImageView>(Resource.Id.image);
            textViewTitle = view.FindViewById<TextView>(Resource.Id.title);
            textViewBody = view.FindViewById<TextView>(Resource.Id.body);
            textViewBody2 = view.FindViewById<TextView>(Resource.Id.body2);
            // The widgets are looked up again on every bind because the fields are shared by all
            // rows and may still point at another row's views.
            buttonAction = view.FindViewById<Button>(Resource.Id.ButtonAction);
            // A listener is attached only once per view; it acts on the item the view shows when
            // tapped.
            if (!buttonAction.HasOnClickListeners)
            {
                // The lambda captures the view, not the item, and looks the item up when tapped. A
                // message row is not a SegmentPart, so a tap there does nothing.
                buttonAction.Click += (sender, e) => {
                    if (rowItems[view] is com.welvelor.UI.Trip.SegmentPart)
                    {
                        PerformAction((com.welvelor.UI.Trip.SegmentPart)rowItems[view]);
                    }
                };
            }
            buttonActionDeviate = view.FindViewById<Button>(Resource.Id.ButtonActionDeviate);
            if (!buttonActionDeviate.HasOnClickListeners)
            {
                // Uses the same lookup as the action button, so a recycled view sends Deviate for
                // the part it shows now; only trip legs react, in PerformDeviate.
                buttonActionDeviate.Click += (sender, e) => {
                    if (rowItems[view] is com.welvelor.UI.Trip.SegmentPart)
                    {
                        PerformDeviate((com.welvelor.UI.Trip.SegmentPart)rowItems[view]);
                    }
                };
            }
            // Must come after the lookups above, because the display methods use the widget fields
            // just set.
            DisplaySegmentParts(view, item);

            return view;
        }

        /// <summary>
        /// The action depends only on SegmentType, not on the button text. A "Start" part confirms
        /// a leg or checks in to an accommodation; any other part arrives or checks out. Vehicle
        /// and activity parts start nothing. Each processor call runs on the thread pool and is not
        /// awaited, so this method returns at once.
        /// </summary>
        protected async void PerformAction(com.welvelor.UI.Trip.SegmentPart segmentPart)
        {
            if (segmentPart.SegmentType == "Start")
            {
                if (segmentPart.TripSegement is com.welvelor.data.TripLeg)
                {
                    System.Threading.Tasks.Task.Run(() => ProcessTripLegAction(segmentPart, "Confirm", "Departure confirmation"));
                }
                else if (segmentPart.TripSegement is com.welvelor.data.TripAccommodation)
                {
                    System.Threading.Tasks.Task.Run(() => ProcessTripAccommodationAction(segmentPart, "CheckIn", "Check In"));
                }
            }
            else
            {
                if (segmentPart.TripSegement is com.welvelor.data.TripLeg)
                {
                    System.Threading.Tasks.Task.Run(() => ProcessTripLegAction(segmentPart, "Arrive", "Arrival confirmation"));
                }
                else if (segmentPart.TripSegement is com.welvelor.data.TripAccommodation)
                {
                    System.Threading.Tasks.Task.Run(() => ProcessTripAccommodationAction(segmentPart, "CheckOut", "Check Out"));
                }
            }
        }

        /// <summary>
        /// Sends "Deviate" for trip legs, at departure and arrival alike; accommodations get nothing
        /// here.
        /// </summary>
        protected async void PerformDeviate(com.welvelor.UI.Trip.SegmentPart segmentPart)
        {
            if (segmentPart.TripSegement is com.welvelor.data.TripLeg)
            {
                System.Threading.Tasks.Task.Run(() => ProcessTripLegAction(segmentPart, "Deviate", "Deviation"));
            }
        }

        /// <summary>
        /// Runs on a pool thread, where the processor call blocks. The cast to TripLeg relies on
        /// the caller having checked the segment type. Both outcomes go back through RunOnUiThread
        /// because toasts and the table reload touch views. The list is reloaded only on success.
        /// </summary>
        private async void ProcessTripLegAction(com.welvelor.UI.Trip.SegmentPart segmentPart, string action, string actionDescription)
        {
            var tripLeg = (com.welvelor.data.TripLeg)segmentPart.TripSegement;
            try
            {
                com.welvelor.voyage.TripLegProcessor.ProcessAction(tripLeg, action);
                context.RunOnUiThread(() =>
                {
                    // For the action "Confirm" with the description "Departure confirmation", the
                    // toast reads "Departure confirmation successful".
                    Android.Widget.Toast.MakeText(context, actionDescription + " successful", Android.Widget.ToastLength.Long).Show();
                    activity.ReloadHomeTable();
                });
            }
            catch (Exception e)
            {
                context.RunOnUiThread(() =>
                {
                    // The user sees only the generic failure text; the exception's message goes to
                    // the console, not into the toast.
                    Android.Widget.Toast.MakeText(context, actionDescription + " failed. Please try again later.", Android.Widget.ToastLength.Long).Show();
                    System.Console.WriteLine(e.Message);
                });
            }
        }

        /// <summary>
        /// Same flow as ProcessTripLegAction, but for an accommodation and
        /// TripAccommodationProcessor. For "CheckIn" the toast reads "Check In successful" or
        /// "Check In failed. Please try again later."
        /// </summary>
        private async void ProcessTripAccommodationAction(com.welvelor.UI.Trip.SegmentPart segmentPart, string action, string actionDescription)
        {
            var tripAccommodation = (com.welvelor.data.TripAccommodation)segmentPart.TripSegement;
            try
            {
                com.welvelor.voyage.TripAccommodationProcessor.ProcessAction(tripAccommodation, action);
                context.RunOnUiThread(() =>
                {
                    Android.Widget.Toast.MakeText(context, actionDescription + " successful", Android.Widget.ToastLength.Long).Show();
                    activity.ReloadHomeTable();
                });
            }
            catch (Exception e)
            {
                context.RunOnUiThread(() =>
                {
                    Android.Widget.Toast.MakeText(context, actionDescription + " failed. Please try again later.", Android.Widget.ToastLength.Long).Show();
                    System.Console.WriteLine(e.Message);
                });
            }
        }

        /// <summary>
        /// Picks the display method by the runtime type of the part's TripSegement. Any list item
        /// that is not a SegmentPart must be a string message, because it is cast to string and
        /// shown as the title with the no_bookings picture.
        /// </summary>
        protected void DisplaySegmentParts(View view, object listItem)
        {
            if (listItem is com.welvelor.UI.Trip.SegmentPart)
            {
                com.welvelor.UI.Trip.SegmentPart sp = (com.welvelor.UI.Trip.SegmentPart)listItem;
                if (sp.TripSegement is com.welvelor.data.TripLeg)
                {
                    this.DisplayTripLeg(view, sp);
                }
                else if (sp.TripSegement is com.welvelor.data.TripAccommodation)
                {
                    this.DisplayTripAccommodation(view, sp);
                }
                else if (sp.TripSegement is com.welvelor.data.TripVehicle)
                {
                    this.DisplayTripVehicle(view, sp);
                }
                else if (sp.TripSegement is com.welvelor.data.TripActivity)
                {
                    this.DisplayTripActivity(view, sp);
                }
            }
            else
            {
                string item = (string)listItem;
                textViewTitle.Text = item;
                int tripSegmentImage = this.GetNoSegmentImage();
                imageIcon.SetImageResource(tripSegmentImage);
            }
        }

        /// <summary>
        /// Fills a leg row with a travel-type picture, a Departure or Arrival title, the location's
        /// place and "City, Country", and then the buttons. Buttons can appear only when
        /// TravellerSettings exist with TravelTrackingType "Active"; in every other case both stay
        /// invisible.
        /// </summary>
        protected void DisplayTripLeg(View view, com.welvelor.UI.Trip.SegmentPart sp)
        {
            var tripLeg = (com.welvelor.data.TripLeg)sp.TripSegement;
            int tripSegmentImage = this.GetTripSegmentImage(sp, tripLeg);
            imageIcon.SetImageResource(tripSegmentImage);
            // Both buttons start hidden, as for the other segments, so a reused view shows only
            // what this leg's branch below makes visible.
            buttonAction.Visibility = ViewStates.Invisible;
            buttonActionDeviate.Visibility = ViewStates.Invisible;

            // Any SegmentType other than "Start" is treated as the arrival side.
            if (sp.SegmentType == "Start")
            {
                textViewTitle.Text = "Departure - " + com.welvelor.DateHelper.DayProcessor(sp.EventDateTimeUTC, sp.EventDateTime);
            }
            else
            {
                textViewTitle.Text = "Arrival - " + com.welvelor.DateHelper.DayProcessor(sp.EventDateTimeUTC, sp.EventDateTime);
            }
            // When no location is found for the id, the body shows a fixed message and the second
            // line is cleared.
            var location = com.welvelor.data.OrmLocation.Get(sp.LocationID);
            if (location != null)
            {
                textViewBody.Text = location.Place;
                textViewBody2.Text = location.City + ", " + location.Country;
            }
            else
            {
                location = com.welvelor.data.OrmLocation.Get(sp.LocationID);
                if (location != null)
                {
                    textViewBody.Text = location.Place;
                    textViewBody2.Text = location.City + ", " + location.Country;
                }
                else
                {
                    textViewBody.Text = "Location could not be loaded.";
                    textViewBody2.Text = "";
                }
            }
            // A null TravellerSettings counts as not Active.
            if (dataHolder.TravellerSettings != null && dataHolder.TravellerSettings.TravelTrackingType == "Active")
            {
                if (sp.SegmentType == "Start")
                {
                    // The departure row opens six hours before departure. For a DepartureDateUTC
                    // of 14:00, Confirm and Deviate appear from just after 08:00 UTC, as long as
                    // ConfirmedStatus is still "N/A" or "Unconfirmed".
                    if (tripLeg.DepartureDateUTC.AddHours(-6) < DateTime.UtcNow)
                    {
                        if (tripLeg.ConfirmedStatus == "N/A" || tripLeg.ConfirmedStatus == "Unconfirmed")
                        {
                            buttonAction.Text = "Confirm";
                            buttonAction.Visibility = ViewStates.Visible;
                            buttonActionDeviate.Text = "Deviate";
                            buttonActionDeviate.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            buttonAction.Visibility = ViewStates.Invisible;
                            if (tripLeg.ConfirmedStatus == "Deviation")
                            {
                                buttonActionDeviate.Visibility = ViewStates.Invisible;
                            }
                        }
                    }
                    else
                    {
                        // Before the six-hour window opens, no Confirm is offered.
                        buttonAction.Visibility = ViewStates.Invisible;
                        if (tripLeg.ConfirmedStatus == "Deviation")
                        {
                            buttonActionDeviate.Visibility = ViewStates.Invisible;
                        }
                    }
                }
                else
                {
                    // The arrival row also compares against DepartureDateUTC. Arrive and Deviate
                    // show once that time has passed and TripLegStatus is "Pending Arrival", "Not
                    // Started" or "In Progress"; any other status hides both buttons.
                    if (tripLeg.DepartureDateUTC < DateTime.UtcNow)
                    {
                        if (tripLeg.TripLegStatus == "Pending Arrival" || tripLeg.TripLegStatus == "Not Started" || tripLeg.TripLegStatus == "In Progress")
                        {
                            buttonAction.Text = "Arrive";
                            buttonAction.Visibility = ViewStates.Visible;
                            buttonActionDeviate.Text = "Deviate";
                            buttonActionDeviate.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            buttonAction.Visibility = ViewStates.Invisible;
                            buttonActionDeviate.Visibility = ViewStates.Invisible;
                        }
                    }
                    else
                    {
                        buttonAction.Visibility = ViewStates.Invisible;
                        buttonActionDeviate.Visibility = ViewStates.Invisible;
                    }
                }
            }
            else
            {
                buttonAction.Visibility = ViewStates.Invisible;
                buttonActionDeviate.Visibility = ViewStates.Invisible;
            }
        }

        /// <summary>
        /// Accommodation rows show the hotel picture and never show Deviate. Only the single action
        /// button can appear, and only under Active tracking.
        /// </summary>
        protected void DisplayTripAccommodation(View view, com.welvelor.UI.Trip.SegmentPart sp)
        {
            var tripAccommodation = (com.welvelor.data.TripAccommodation)sp.TripSegement;
            imageIcon.SetImageResource(Resource.Drawable.hotel);
            buttonAction.Visibility = ViewStates.Invisible;
            buttonActionDeviate.Visibility = ViewStates.Invisible;
            // "Start" means check-in; anything else means check-out.
            if (sp.SegmentType == "Start")
            {
                textViewTitle.Text = "Check In - " + com.welvelor.DateHelper.DayProcessor(sp.EventDateTimeUTC, sp.EventDateTime);
            }
            else
            {
                textViewTitle.Text = "Check Out - " + com.welvelor.DateHelper.DayProcessor(sp.EventDateTimeUTC, sp.EventDateTime);
            }
            var location = com.welvelor.data.OrmLocation.Get(sp.LocationID);
            if (location != null)
            {
                textViewBody.Text = location.Place;
                textViewBody2.Text = location.City + ", " + location.Country;
            }
            else
            {
                location = com.welvelor.data.OrmLocation.Get(sp.LocationID);
                if (location != null)
                {
                    textViewBody.Text = location.Place;
                    textViewBody2.Text = location.City + ", " + location.Country;
                }
                else
                {
                    textViewBody.Text = "Location could not be loaded.";
                    textViewBody2.Text = "";
                }
            }
            // The same Active tracking check as for legs.
            if (dataHolder.TravellerSettings != null && dataHolder.TravellerSettings.TravelTrackingType == "Active")
            {
                if (sp.SegmentType == "Start")
                {
                    // Check In is offered from six hours before StartDateUTC while CheckedIn is
                    // still 0. For a 15:00 UTC start, it appears after 09:00 UTC.
                    if (tripAccommodation.StartDateUTC.AddHours(-6) < DateTime.UtcNow && tripAccommodation.CheckedIn == 0)
                    {
                        buttonAction.Text = "Check In";
                        buttonAction.Visibility = ViewStates.Visible;
                        buttonActionDeviate.Visibility = ViewStates.Invisible;
                    }
                    else
                    {
                        buttonAction.Visibility = ViewStates.Invisible;
                        buttonActionDeviate.Visibility = ViewStates.Invisible;
                    }
                }
                else
                {
                    // Check Out waits until EndDateUTC has passed, with no early window, and shows
                    // while CheckedOut is 0.
                    if (tripAccommodation.EndDateUTC < DateTime.UtcNow && tripAccommodation.CheckedOut == 0)
                    {
                        buttonAction.Text = "Check Out";
                        buttonAction.Visibility = ViewStates.Visible;
                        buttonActionDeviate.Visibility = ViewStates.Invisible;
                    }
                    else
                    {
                        buttonAction.Visibility = ViewStates.Invisible;
                        buttonActionDeviate.Visibility = ViewStates.Invisible;
                    }
                }
            }
            else
            {
                buttonAction.Visibility = ViewStates.Invisible;
                buttonActionDeviate.Visibility = ViewStates.Invisible;
            }
        }

        /// <summary>
        /// Vehicle rows are display only: the car picture, a Pick up or Drop Off title and the
        /// location. Both buttons stay hidden whatever the tracking setting.
        /// </summary>
        protected void DisplayTripVehicle(View view, com.welvelor.UI.Trip.SegmentPart sp)
        {
            var tripVehicle = (com.welvelor.data.TripVehicle)sp.TripSegement;
            imageIcon.SetImageResource(Resource.Drawable.car);
            buttonAction.Visibility = ViewStates.Invisible;
            buttonActionDeviate.Visibility = ViewStates.Invisible;
            if (sp.SegmentType == "Start")
            {
                textViewTitle.Text = "Pick up - " + com.welvelor.DateHelper.DayProcessor(sp.EventDateTimeUTC, sp.EventDateTime);
            }
            else
            {
                textViewTitle.Text = "Drop Off - " + com.welvelor.DateHelper.DayProcessor(sp.EventDateTimeUTC, sp.EventDateTime);
            }
            var location = com.welvelor.data.OrmLocation.Get(sp.LocationID);
            if (location != null)
            {
                textViewBody.Text = location.Place;
                textViewBody2.Text = location.City + ", " + location.Country;
            }
            else
            {
                location = com.welvelor.data.OrmLocation.Get(sp.LocationID);
                if (location != null)
                {
                    textViewBody.Text = location.Place;
                    textViewBody2.Text = location.City + ", " + location.Country;
                }
                else
                {
                    textViewBody.Text = "Location could not be loaded.";
                    textViewBody2.Text = "";
                }
            }
        }

        /// <summary>
        /// Activity rows match vehicle rows, with the activity picture and Start or End titles, and
        /// they never show buttons either.
        /// </summary>
        protected void DisplayTripActivity(View view, com.welvelor.UI.Trip.SegmentPart sp)
        {
            var tripActivity = (com.welvelor.data.TripActivity)sp.TripSegement;
            imageIcon.SetImageResource(Resource.Drawable.activity);
            buttonAction.Visibility = ViewStates.Invisible;
            buttonActionDeviate.Visibility = ViewStates.Invisible;
            if (sp.SegmentType == "Start")
            {
                textViewTitle.Text = "Start - " + com.welvelor.DateHelper.DayProcessor(sp.EventDateTimeUTC, sp.EventDateTime);
            }
            else
            {
                textViewTitle.Text = "End - " + com.welvelor.DateHelper.DayProcessor(sp.EventDateTimeUTC, sp.EventDateTime);
            }
            var location = com.welvelor.data.OrmLocation.Get(sp.LocationID);
            if (location != null)
            {
                textViewBody.Text = location.Place;
                textViewBody2.Text = location.City + ", " + location.Country;
            }
            else
            {
                location = com.welvelor.data.OrmLocation.Get(sp.LocationID);
                if (location != null)
                {
                    textViewBody.Text = location.Place;
                    textViewBody2.Text = location.City + ", " + location.Country;
                }
                else
                {
                    textViewBody.Text = "Location could not be loaded.";
                    textViewBody2.Text = "";
                }
            }
        }

        /// <summary>
        /// Used for message rows that are not segment parts.
        /// </summary>
        protected int GetNoSegmentImage()
        {
            int tripSegmentImage = Resource.Drawable.no_bookings;
            return tripSegmentImage;
        }

        /// <summary>
        /// Picks the leg's picture from its travel type name, and only flights differ by segment.
        /// For example, a "Private Jet" arrival gets plane_arrive, while a "Train" leg gets train
        /// at both ends.
        /// </summary>
        protected int GetTripSegmentImage(com.welvelor.UI.Trip.SegmentPart segmentPart, com.welvelor.data.TripLeg tripLeg)
        {
            // -1 is never returned, because every branch below assigns a picture.
            int selectedTripSegmentImage = -1;
            var travelType = com.welvelor.data.OrmTravelType.Get(tripLeg.TravelTypeID);
            // A missing travel type or id 0 gets the transport picture; names are matched exactly,
            // case included.
            if (travelType == null || travelType.TravelTypeID == 0)
            {
                selectedTripSegmentImage = Resource.Drawable.transport;
            }
            else if (travelType.TravelTypeName == "Commercial Flight" || travelType.TravelTypeName == "Private Jet" || travelType.TravelTypeName == "Charter Flight")
            {
                if (segmentPart.SegmentType == "Start")
                {
                    selectedTripSegmentImage = Resource.Drawable.plane_depart;
                }
                else
                {
                    selectedTripSegmentImage = Resource.Drawable.plane_arrive;
                }
            }
            else if (travelType.TravelTypeName == "Train")
            {
                selectedTripSegmentImage = Resource.Drawable.train;
            }
            else if (travelType.TravelTypeName == "Car" || travelType.TravelTypeName == "Limousine" || travelType.TravelTypeName == "Taxi")
            {
                selectedTripSegmentImage = Resource.Drawable.car;
            }
            else if (travelType.TravelTypeName == "Helicopter")
            {
                selectedTripSegmentImage = Resource.Drawable.helicopter;
            }
            else if (travelType.TravelTypeName == "Bicycle")
            {
                selectedTripSegmentImage = Resource.Drawable.activity;
            }
            else if (travelType.TravelTypeName == "Ferry" || travelType.TravelTypeName == "Ship")
            {
                selectedTripSegmentImage = Resource.Drawable.boat;
            }
            else
            {
                // Unlisted travel types fall back to the shared ride picture.
                selectedTripSegmentImage = Resource.Drawable.shared_ride;
            }
            return selectedTripSegmentImage;
        }
    }
}

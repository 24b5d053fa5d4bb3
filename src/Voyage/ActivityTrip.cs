/*
 * Shows one trip as a day-by-day list of timed events and sends taps and menu actions on to other
 * screens. OnCreate and OnResume both call DisplayTripSegments. It loads the trip's legs,
 * accommodations, vehicles and activities, splits each into a start and an end SegmentPart, sorts
 * them by UTC time and groups them by local calendar day in segmentPartDictionary. That dictionary
 * is given to a new TripSegmentAdapter, and OnListItemClick walks the same dictionary to turn a
 * row position back into a segment. The menu either opens the new-segment screen or, after a
 * confirmation and an internet check, deletes the trip.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using com.welvelor.data;
using Com.WelveLor;
using com.welvelor.UI.Trip;
using Xamarin.Essentials;
using com.welvelor.voyage;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace Voyage
{
    /// <summary>
    /// The screen is locked to portrait and expects the trip's GUID in the "GUID" intent extra,
    /// which NewTripActivity supplies after saving a trip.
    /// </summary>
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ActivityTrip : AppCompatActivity
    {
        /// <summary>
        /// Shared singleton instance; this class only reads its Preferences.
        /// </summary>
        DataHolder dataHolder;
        ListView tripListView;

        protected string TripGUID;
        protected Trip trip;
        /// <summary>
        /// OnCreate looks this type up by name. OnListItemClick compares a leg's TravelTypeID with
        /// it to choose between the flight screen and the generic segment screen.
        /// </summary>
        protected TravelType travelTypeCommercialFlight;

        /// <summary>
        /// Holds two parts per segment, Start and End, sorted by EventDateTimeUTC.
        /// PopulateDictionary groups this list by day.
        /// </summary>
        public List<SegmentPart> TripSegmentPartList;
        /// <summary>
        /// Holds the raw segment objects of all four kinds, sorted by their start time in UTC.
        /// </summary>
        public List<object> TripSegmentList;
        /// <summary>
        /// Keyed by the local calendar date of each part's EventDateTime. Each list holds that
        /// day's parts in UTC order and becomes one header row plus its part rows in the list view.
        /// </summary>
        public Dictionary<DateTime, List<SegmentPart>> segmentPartDictionary;
        public SegmentPart segueSegmentPart;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = "Wayfarer Tours - Trip";
            dataHolder = DataHolder.getInstance();
            SetContentView(Resource.Layout.trip);
            tripListView = FindViewById<ListView>(Resource.Id.TripListView);
            tripListView.ItemClick += OnListItemClick;

            // find the trip's segments
            TripGUID = Intent.GetStringExtra("GUID");
            // The trip must be loaded before DisplayTripSegments runs, because every query there
            // reads trip.TripGUID.
            trip = OrmTrip.Get(TripGUID);

            // get the commercial flight travel type
            travelTypeCommercialFlight = OrmTravelType.Get("Commercial Flight");

            // Any failure while loading shows the error dialog and closes the screen with an Ok
            // result. This includes a leg whose nullable date has no value.
            try
            {
                DisplayTripSegments();
            }
            catch (Exception)
            {
                Error();
                Intent intent = new Intent(this, typeof(TripsActivity));
                SetResult(Result.Ok, intent);
                this.Finish();
            }

            // The adapter gets the dictionary built just above. The row positions it produces must
            // match the header-plus-parts layout that OnListItemClick assumes.
            tripListView.Adapter = new TripSegmentAdapter(this, segmentPartDictionary);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Each call rebuilds the lists and the dictionary from scratch, so calling it again
            // never duplicates entries. A failure shows the error dialog, as in OnCreate.
            try
            {
                // Android also calls OnResume right after OnCreate, so on first open the segments
                // load twice. On later resumes this picks up anything stored while another screen
                // was in front.
                DisplayTripSegments();
            }
            catch (Exception)
            {
                Error();
            }
            // A new adapter is set so the list shows the freshly built dictionary.
            tripListView.Adapter = new TripSegmentAdapter(this, segmentPartDictionary);
        }

        public override void OnBackPressed()
        {
            // Back always returns an Ok result to the caller and closes the screen without calling
            // the base handler.
            Intent intent = new Intent(this, typeof(TripsActivity));
            SetResult(Result.Ok, intent);
            this.Finish();
        }

        /// <summary>
        /// Shows a dialog with a single button; the caller decides whether the screen closes.
        /// </summary>
        private void Error()
        {
            AlertDialog.Builder alert = new AlertDialog.Builder(this);

            alert.SetTitle("Error");
            alert.SetMessage("Cannot display trip segments. Please try again.");
            alert.SetPositiveButton("OK", (senderAlert, args) => { });

            alert.Show();
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.trip_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // show the add new segment menu
            switch (item.ItemId)
            {
                case Resource.Id.menuTripAddSegment:
                    Intent intent = new Intent(this, typeof(NewTripSegmentActivity));
                    // The trip is passed under "GUID", the key NewTripSegmentActivity reads.
                    intent.PutExtra("GUID", trip.TripGUID);
                    StartActivity(intent);
                    break;
                case Resource.Id.menuTripDelete:
                    {
                        // delete the trip
                        AlertDialog.Builder alert = null;
                        string serverName = dataHolder.Preferences.GetString("Server", null);
                        alert = new AlertDialog.Builder(this);
                        alert.SetTitle("Delete Trip");
                        alert.SetMessage("Are you sure you want to delete the trip?");
                        alert.SetPositiveButton("Yes", (senderAlert, args) =>
                        {
                            // DeleteTrip handles its own errors, shows its own dialogs and
                            // finishes the screen itself on success. Any exception that still
                            // escapes is swallowed here so the dialog callback cannot crash the app.
                            try
                            {
                                DeleteTrip();
                            }
                            catch { }
                        });
                        // No only closes the dialog and leaves the trip untouched.
                        alert.SetNegativeButton("No", (senderAlert, args) => { });
                        alert.Show();
                        break;
                    }
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Deletes the trip only when the device reports internet access. With no connection it
        /// shows a dialog and keeps the screen open. If TripProcessor.DeleteTrip throws, the Delete
        /// Failed dialog appears and the screen also stays open.
        /// </summary>
        protected void DeleteTrip()
        {
            AlertDialog.Builder alert = null;
            string serverName = dataHolder.Preferences.GetString("Server", null);

            try
            {
                NetworkAccess networkAccess = Connectivity.NetworkAccess;
                // Any state other than NetworkAccess.Internet, such as constrained or local-only
                // access, counts as offline.
                if (networkAccess != NetworkAccess.Internet)
                {
                    alert = new AlertDialog.Builder(this);

                    alert.SetTitle("No Internet");
                    alert.SetMessage("You need an Internet connection to delete the trip. Make sure you have an internet connection and try again");
                    alert.SetPositiveButton("OK", (senderAlert, args) => { });

                    alert.Show();
                }
                else
                {
                    TripProcessor.DeleteTrip(trip);
                    // The screen closes only after the delete call returns, so a delete that
                    // throws never closes it.
                    Intent intent = new Intent(this, typeof(TripsActivity));
                    SetResult(Result.Ok, intent);
                    this.Finish();
                }
            }
            catch (Exception)
            {
                alert = new AlertDialog.Builder(this);

                alert.SetTitle("Delete Failed");
                alert.SetMessage("The trip could not be deleted. Please try again.");
                alert.SetPositiveButton("OK", (senderAlert, args) => { });
                alert.Show();
            }
        }

        /// <summary>
        /// Rebuilds all state from the database on every call: fresh lists first, then sorting,
        /// then the dictionary. PopulateDictionary must run last because it reads the sorted part
        /// list. A leg whose DepartureDate or ArrivalDate is null makes .Value throw
        /// InvalidOperationException, and the callers catch it.
        /// </summary>
        protected void DisplayTripSegments()
        {
            TripSegmentPartList = new List<SegmentPart>();
            TripSegmentList = new List<Object>();

            // display trip legs
            // flatten each trip leg into two segment parts: start and end and add them to the dictionary
            List<TripLeg> tripLegs = OrmTripLeg.GetAll(trip.TripGUID);
            // The raw segments go into TripSegmentList, next to the parts built below.
            TripSegmentList.AddRange(tripLegs);
            foreach (TripLeg tripLeg in tripLegs)
            {
                // Each part keeps the local time for grouping by day, the UTC time for sorting,
                // and the location for its end of the segment.
                SegmentPart startSegmentParty = new SegmentPart(tripLeg, tripLeg.DepartureDate.Value, tripLeg.DepartureDateUTC, tripLeg.DepartureLocationID, "Start");
                TripSegmentPartList.Add(startSegmentParty);
                SegmentPart endSegmentPart = new SegmentPart(tripLeg, tripLeg.ArrivalDate.Value, tripLeg.ArrivalDateUTC, tripLeg.ArrivalLocationID, "End");
                TripSegmentPartList.Add(endSegmentPart);
            }

            // display accommodations
            // flatten each accommodation into two segment parts: start and end and add them to the dictionary
            List<TripAccommodation> tripAccommodations = OrmTripAccommodation.GetAll(trip.TripGUID);
            TripSegmentList.AddRange(tripAccommodations);

            foreach (TripAccommodation tripAccommodation in tripAccommodations)
            {
                // Accommodations and activities use one LocationID for both parts, while legs and
                // vehicles have separate start and end locations.
                SegmentPart startSegmentParty = new SegmentPart(tripAccommodation, tripAccommodation.StartDate, tripAccommodation.StartDateUTC, tripAccommodation.LocationID, "Start");
                TripSegmentPartList.Add(startSegmentParty);
                SegmentPart endSegmentPart = new SegmentPart(tripAccommodation, tripAccommodation.EndDate, tripAccommodation.EndDateUTC, tripAccommodation.LocationID, "End");
                TripSegmentPartList.Add(endSegmentPart);
            }

            // display vehicles
            // flatten each vehicle rental into two segment parts: start and end and add them to the dictionary
            List<TripVehicle> tripVehicles = OrmTripVehicle.GetAll(trip.TripGUID);
            TripSegmentList.AddRange(tripVehicles);

            foreach (TripVehicle tripVehicle in tripVehicles)
            {
                SegmentPart startSegmentParty = new SegmentPart(tripVehicle, tripVehicle.PickupDate, tripVehicle.PickupDateUTC, tripVehicle.PickupLocationID, "Start");
                TripSegmentPartList.Add(startSegmentParty);
                SegmentPart endSegmentPart = new SegmentPart(tripVehicle, tripVehicle.DropOffDate, tripVehicle.DropOffDateUTC, tripVehicle.DropOffLocationID, "End");
                TripSegmentPartList.Add(endSegmentPart);
            }

            // add activities
            List<TripActivity> tripActivities = OrmTripActivity.GetAll(trip.TripGUID);
            TripSegmentList.AddRange(tripActivities);

            foreach (TripActivity tripActivity in tripActivities)
            {
                SegmentPart startSegmentParty = new SegmentPart(tripActivity, tripActivity.StartDate, tripActivity.StartDateUTC, tripActivity.LocationID, "Start");
                TripSegmentPartList.Add(startSegmentParty);
                SegmentPart endSegmentPart = new SegmentPart(tripActivity, tripActivity.EndDate, tripActivity.EndDateUTC, tripActivity.LocationID, "End");
                TripSegmentPartList.Add(endSegmentPart);
            }
            // Both lists sort by UTC, so events in different time zones still come out in real
            // order. For example, a 10:00 departure at UTC+0 (10:00 UTC) sorts after a 09:00
            // check-in at UTC+2 (07:00 UTC).
            SortSegments(TripSegmentList);
            SortSegments(TripSegmentPartList);
            // Runs only after the part list is sorted, so each day's list, and the order in which
            // days first appear, follow UTC order.
            PopulateDictionary();
        }

        /// <summary>
        /// Maps a list position back to a SegmentPart by walking the day groups in the dictionary's
        /// enumeration order. It assumes each group shows one header row followed by its parts,
        /// then opens the editor screen that matches the segment's type. For days with 3 and 2
        /// parts the group sizes are 4 and 3. Position 0 is the first header and is ignored.
        /// Position 5 leaves 1 after subtracting 4 and selects the second day's first part.
        /// Position 4 lands on the second header and is ignored.
        /// </summary>
        protected void OnListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            int index = e.Position;
            SegmentPart segmentPart = null;
            foreach (DateTime date in segmentPartDictionary.Keys)
            {
                List<SegmentPart> segmentPartList = segmentPartDictionary[date];
                int segmentPartSize = segmentPartList.Count + 1; // add one for list header
                if (index == 0)
                {
                    return;
                }
                if (index < segmentPartSize)
                {
                    segmentPart = segmentPartList[index - 1];
                    break;
                }
                else
                {
                    index -= segmentPartSize;
                }
            }

            // Reached when the position falls past the last group or the dictionary is empty.
            if (segmentPart == null)
            {
                return;
            }

            if (segmentPart.TripSegement is TripLeg)
            {
                // send to flight or rail activity
                TripLeg tripLeg = (TripLeg)segmentPart.TripSegement;
                // Legs of the commercial flight type open the flight screen; every other leg type,
                // such as Train, opens the generic segment screen.
                if (tripLeg.TravelTypeID == travelTypeCommercialFlight.TravelTypeID)
                {
                    Intent intent = new Intent(this, typeof(ActivityTripFlight));
                    intent.PutExtra("TripGUID", trip.TripGUID);
                    intent.PutExtra("TripLegGUID", tripLeg.TripLegGUID);
                    StartActivity(intent);
                }
                else
                {
                    Intent intent = new Intent(this, typeof(ActivityTripSegment));
                    intent.PutExtra("TripGUID", trip.TripGUID);
                    intent.PutExtra("TripLegGUID", tripLeg.TripLegGUID);
                    StartActivity(intent);
                }
            }
            else if (segmentPart.TripSegement is TripActivity)
            {
                TripActivity tripActivity = (TripActivity)segmentPart.TripSegement;
                Intent intent = new Intent(this, typeof(ActivityTripActivity));
                intent.PutExtra("TripGUID", trip.TripGUID);
                intent.PutExtra("TripActivityGUID", tripActivity.TripActivityGUID);
                StartActivity(intent);
            }
            else if (segmentPart.TripSegement is TripAccommodation)
            {
                TripAccommodation tripAccommodation = (TripAccommodation)segmentPart.TripSegement;
                Intent intent = new Intent(this, typeof(ActivityTripHotel));
                intent.PutExtra("TripGUID", trip.TripGUID);
                intent.PutExtra("TripAccommodationGUID", tripAccommodation.TripAccommodationGUID);
                StartActivity(intent);
            }
            else if (segmentPart.TripSegement is TripVehicle)
            {
                TripVehicle tripVehicle = (TripVehicle)segmentPart.TripSegement;
                Intent intent = new Intent(this, typeof(ActivityTripCarRental));
                intent.PutExtra("TripGUID", trip.TripGUID);
                intent.PutExtra("TripVehicleGUID", tripVehicle.TripVehicleGUID);
                StartActivity(intent);
            }
        }

        /// <summary>
        /// List.Sort is not stable, so two parts with the same UTC instant, such as one segment
        /// ending as the next begins, can appear in either order.
        /// </summary>
        protected void SortSegments(List<SegmentPart> segmentList)
        {
            // sort segment parts based on the time
            segmentList.Sort((SegmentPart o1, SegmentPart o2) => o1.EventDateTimeUTC.CompareTo(o2.EventDateTimeUTC));
        }

        /// <summary>
        /// Orders the raw segments by their start time in UTC: departure for legs, start for
        /// accommodations and activities, pickup for vehicles. An object of any other type compares
        /// as DateTime.MinValue and so sorts first.
        /// </summary>
        protected void SortSegments(List<Object> segmentList)
        {
            // sort segment parts based on the time
            segmentList.Sort((Object o1, Object o2) =>
            {
                DateTime eventDate1 = DateTime.MinValue;
                DateTime eventDate2 = DateTime.MinValue;
                if (o1 is TripLeg)
                {
                    eventDate1 = ((TripLeg)o1).DepartureDateUTC;
                }
                else if (o1 is TripAccommodation)
                {
                    eventDate1 = ((TripAccommodation)o1).StartDateUTC;
                }
                else if (o1 is TripVehicle)
                {
                    eventDate1 = ((TripVehicle)o1).PickupDateUTC;
                }
                else if (o1 is TripActivity)
                {
                    eventDate1 = ((TripActivity)o1).StartDateUTC;
                }

                if (o2 is TripLeg)
                {
                    eventDate2 = ((TripLeg)o2).DepartureDateUTC;
                }
                else if (o2 is TripAccommodation)
                {
                    eventDate2 = ((TripAccommodation)o2).StartDateUTC;
                }
                else if (o2 is TripVehicle)
                {
                    eventDate2 = ((TripVehicle)o2).PickupDateUTC;
                }
                else if (o2 is TripActivity)
                {
                    eventDate2 = ((TripActivity)o2).StartDateUTC;
                }

                return eventDate1.CompareTo(eventDate2);
            });
        }

        /// <summary>
        /// Groups parts by EventDateTime.Date, the local calendar day, not the UTC day. A leg
        /// departing at 23:30 and arriving at 01:15 local time puts its Start under one date and
        /// its End under the next, so it shows on both days.
        /// </summary>
        protected void PopulateDictionary()
        {
            segmentPartDictionary = new Dictionary<DateTime, List<SegmentPart>>();
            foreach (SegmentPart segmentPart in TripSegmentPartList)
            {
                // add the date for each event
                // each list will be a day in the trip
                if (!segmentPartDictionary.ContainsKey(segmentPart.EventDateTime.Date))
                {
                    segmentPartDictionary.Add(segmentPart.EventDateTime.Date, new List<SegmentPart>());
                }
                List<SegmentPart> segmentPartList = segmentPartDictionary[segmentPart.EventDateTime.Date];
                segmentPartList.Add(segmentPart);
            }
        }
    }
}

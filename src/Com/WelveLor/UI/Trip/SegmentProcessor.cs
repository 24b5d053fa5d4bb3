/*
 * Builds the ordered list of upcoming trip events by querying legs, accommodations, activities and
 * vehicles from the Orm classes and wrapping each start or end moment in a SegmentPart. When the
 * DataHolder's traveller settings say tracking is "Active", pending departures, arrivals,
 * check-ins and check-outs are gathered first and their keys recorded, so the later
 * ongoing-and-future pass does not repeat them. The remaining events are sorted by UTC time and
 * placed after the pending ones. SortSegments separately orders raw trip objects by their start
 * time.
 */
using com.welvelor.data;
using com.welvelor.REST;
using System;
using System.Collections.Generic;

namespace com.welvelor.UI.Trip
{
    public class SegmentProcessor
    {
        /// <summary>
        /// Returns SegmentPart items, or, when none are found, a list holding a single string
        /// message; hence List&lt;object&gt;, and callers must check each item's type. Each call
        /// runs the Orm queries again and keeps no state between calls.
        /// </summary>
        public static List<object> GetNextEvents()
        {
            Com.WelveLor.DataHolder dataholder = Com.WelveLor.DataHolder.getInstance();

            SegmentPart segmentPart = null;
            string key;

            List<SegmentPart> normalList = new List<SegmentPart>();
            List<SegmentPart> currentLocationList = new List<SegmentPart>();
            // Used as a set of emitted event keys such as "leg-{TripLegGUID}-start" or
            // "accommodation-{TripAccommodationGUID}-end", with key and value the same string;
            // activities and vehicles never consult it.
            Dictionary<string, string> dictionary = new Dictionary<string, string>();

            // Case-sensitive comparison: null settings or any value but exactly "Active" skips the
            // whole pending block, leaving the pending list and key set empty so the later passes
            // add every qualifying event.
            if (dataholder.TravellerSettings != null && dataholder.TravellerSettings.TravelTrackingType == "Active")
            {
                List<TripLeg> pendingDeparture = OrmTripLeg.GetPendingDeparture();
                foreach (TripLeg tripLeg in pendingDeparture)
                {
                    // Departures with no date, or with status Arrived, Cancelled or Expired, are
                    // dropped.
                    if (tripLeg.DepartureDate.HasValue
                        && tripLeg.TripLegStatus != "Arrived"
                        && tripLeg.TripLegStatus != "Cancelled"
                        && tripLeg.TripLegStatus != "Expired")
                    {
                        // Arguments are the source object, its date, its UTC date, a location ID
                        // and a "Start" or "End" marker.
                        segmentPart = new SegmentPart(tripLeg, tripLeg.DepartureDate.Value, tripLeg.DepartureDateUTC, tripLeg.DepartureLocationID, "Start");
                        currentLocationList.Add(segmentPart);
                        key = "leg-" + tripLeg.TripLegGUID + "-start";
                        // The part is already in the list; this check only stops Dictionary.Add,
                        // which throws on a repeated key, from failing if the same leg is returned
                        // twice.
                        if (!dictionary.ContainsKey(key))
                        {
                            dictionary.Add(key, key);
                        }
                    }
                }

                List<TripLeg> pendingArrival = OrmTripLeg.GetPendingArrival();
                foreach (TripLeg tripLeg in pendingArrival)
                {
                    // Arrivals need only an ArrivalDate; their status is not filtered.
                    if (tripLeg.ArrivalDate.HasValue)
                    {
                        segmentPart = new SegmentPart(tripLeg, tripLeg.ArrivalDate.Value, tripLeg.ArrivalDateUTC, tripLeg.ArrivalLocationID, "End");
                        currentLocationList.Add(segmentPart);
                        key = "leg-" + tripLeg.TripLegGUID + "-end";
                        if (!dictionary.ContainsKey(key))
                        {
                            dictionary.Add(key, key);
                        }
                    }
                }

                List<TripAccommodation> pendingCheckIns = OrmTripAccommodation.GetPendingCheckIns();
                foreach (TripAccommodation tripAccommodation in pendingCheckIns)
                {
                    // Only accommodations not yet checked out are added as pending check-ins.
                    int isOut = tripAccommodation.CheckedOut;

                    // Any nonzero CheckedOut value excludes the stay.
                    if (isOut == 0)
                    {
                        segmentPart = new SegmentPart(tripAccommodation, tripAccommodation.StartDate, tripAccommodation.StartDateUTC, tripAccommodation.LocationID, "Start");
                        currentLocationList.Add(segmentPart);
                        key = "accommodation-" + tripAccommodation.TripAccommodationGUID + "-start";
                        if (!dictionary.ContainsKey(key))
                        {
                            dictionary.Add(key, key);
                        }
                    }
                }

                List<TripAccommodation> pendingCheckouts = OrmTripAccommodation.GetPendingCheckOuts();
                foreach (TripAccommodation tripAccommodation in pendingCheckouts)
                {
                    // Pending check-outs are added with no extra filter and recorded under their
                    // "-end" key.
                    segmentPart = new SegmentPart(tripAccommodation, tripAccommodation.EndDate, tripAccommodation.EndDateUTC, tripAccommodation.LocationID, "End");
                    currentLocationList.Add(segmentPart);
                    key = "accommodation-" + tripAccommodation.TripAccommodationGUID + "-end";
                    if (!dictionary.ContainsKey(key))
                    {
                        dictionary.Add(key, key);
                    }
                }
            }

            // Example: with Active tracking, a leg already listed as a pending departure has its
            // "-start" key recorded, so its Start part is skipped here and it appears once, at the
            // top; without Active tracking it lands in the sorted list instead.
            List<TripLeg> ongoingAndFutureLegs = OrmTripLeg.GetOngoingAndFuture();
            if (ongoingAndFutureLegs != null)
            {
                foreach (TripLeg tripLeg in ongoingAndFutureLegs)
                {
                    // Start parts are added only for events still in the future; a leg that
                    // departed an hour ago and arrives in three hours yields only its End part.
                    if (tripLeg.DepartureDateUTC > DateTime.UtcNow)
                    {
                        key = "leg-" + tripLeg.TripLegGUID + "-start";
                        if (!dictionary.ContainsKey(key))
                        {
                            segmentPart = new SegmentPart(tripLeg, tripLeg.DepartureDate.Value, tripLeg.DepartureDateUTC, tripLeg.DepartureLocationID, "Start");
                            normalList.Add(segmentPart);
                            dictionary.Add(key, key);
                        }
                    }
                    // End parts are added whether or not the event has started, unless the pending
                    // pass already recorded this leg's end key.
                    key = "leg-" + tripLeg.TripLegGUID + "-end";
                    if (!dictionary.ContainsKey(key))
                    {
                        segmentPart = new SegmentPart(tripLeg, tripLeg.ArrivalDate.Value, tripLeg.ArrivalDateUTC, tripLeg.ArrivalLocationID, "End");
                        normalList.Add(segmentPart);
                    }
                }
            }

            // Activities bypass the key set, so each yields an End part and, if not yet started, a
            // Start part, with no deduplication.
            List<TripActivity> ongoingAndFutureActivites = OrmTripActivity.GetOngoingAndFuture();
            if (ongoingAndFutureActivites != null)
            {
                foreach (TripActivity tripActivity in ongoingAndFutureActivites)
                {
                    if (tripActivity.StartDateUTC > DateTime.UtcNow)
                    {
                        segmentPart = new SegmentPart(tripActivity, tripActivity.StartDate, tripActivity.StartDateUTC, tripActivity.LocationID, "Start");
                        normalList.Add(segmentPart);
                    }                    
                    segmentPart = new SegmentPart(tripActivity, tripActivity.EndDate, tripActivity.EndDateUTC, tripActivity.LocationID, "End");
                    normalList.Add(segmentPart);
                }
            }
            // Vehicles follow the activity rule: Start at pickup only if pickup is in the future,
            // End at drop-off always, no key check.
            List<TripVehicle> ongoingAndFutureVehicles = OrmTripVehicle.GetOngoingAndFuture();
            if (ongoingAndFutureVehicles != null)
            {
                foreach (TripVehicle tripVehicle in ongoingAndFutureVehicles)
                {
                    if (tripVehicle.PickupDateUTC > DateTime.UtcNow)
                    {
                        segmentPart = new SegmentPart(tripVehicle, tripVehicle.PickupDate, tripVehicle.PickupDateUTC, tripVehicle.PickupLocationID, "Start");
                        normalList.Add(segmentPart);
                    }
                    segmentPart = new SegmentPart(tripVehicle, tripVehicle.DropOffDate, tripVehicle.DropOffDateUTC, tripVehicle.DropOffLocationID, "End");
                    normalList.Add(segmentPart);
                }
            }
            // Both keys are checked, so a stay already listed as a pending check-in or check-out
            // is not repeated.
            List<TripAccommodation> ongoingAndFutureAccommodations = OrmTripAccommodation.GetOngoingAndFuture();
            if (ongoingAndFutureAccommodations != null)
            {
                foreach (TripAccommodation tripAccommodation in ongoingAndFutureAccommodations)
                {
                    if (tripAccommodation.StartDateUTC > DateTime.UtcNow)
                    {
                        key = "accommodation-" + tripAccommodation.TripAccommodationGUID + "-start";
                        if (!dictionary.ContainsKey(key))
                        {
                            segmentPart = new SegmentPart(tripAccommodation, tripAccommodation.StartDate, tripAccommodation.StartDateUTC, tripAccommodation.LocationID, "Start");
                            normalList.Add(segmentPart);
                            dictionary.Add(key, key);
                        }
                    }
                    key = "accommodation-" + tripAccommodation.TripAccommodationGUID + "-end";
                    if (!dictionary.ContainsKey(key))
                    {
                        segmentPart = new SegmentPart(tripAccommodation, tripAccommodation.EndDate, tripAccommodation.EndDateUTC, tripAccommodation.LocationID, "End");
                        normalList.Add(segmentPart);
                        dictionary.Add(key, key);
                    }
                }
            }

            // Only this list is sorted; the pending list keeps its gathering order (departures,
            // arrivals, check-ins, check-outs) and is placed ahead of it.
            SortSegmentParts(normalList);

            List<object> nextEvents = new List<object>();
            nextEvents.AddRange(currentLocationList);
            nextEvents.AddRange(normalList);

            // If the list is empty add a message to the list                    
            if (nextEvents.Count == 0)
            {
                // This string is the only non-SegmentPart item the method can return.
                nextEvents.Add("You have no upcoming travel segments. Click Trips to add new travel, upload trips through your travel agency or through the web portal.");
            }

            return nextEvents;
        }

        /// <summary>
        /// Sorts in place by EventDateTimeUTC, earliest first; List.Sort is not stable, so parts
        /// with equal times may come out in any order.
        /// </summary>
        public static void SortSegmentParts(List<SegmentPart> segmentList)
        {
            segmentList.Sort(delegate (SegmentPart o1, SegmentPart o2)
            {
                return o1.EventDateTimeUTC.CompareTo(o2.EventDateTimeUTC);
            });
        }

        /// <summary>
        /// Sorts raw trip objects in place by start moment in UTC: DepartureDateUTC for a TripLeg,
        /// StartDateUTC for an accommodation or activity, PickupDateUTC for a vehicle.
        /// </summary>
        public static void SortSegments(List<object> segmentList)
        {
            segmentList.Sort(delegate (object o1, object o2)
            {
                // new DateTime() equals DateTime.MinValue, so an object of any other type, such as
                // a string or SegmentPart, sorts before every trip object.
                DateTime date1 = new DateTime();
                DateTime date2 = new DateTime();
                if (o1 is TripLeg)
                {
                    date1 = ((TripLeg)o1).DepartureDateUTC;
                }
                else if (o1 is TripAccommodation)
                {
                    date1 = ((TripAccommodation)o1).StartDateUTC;
                }
                else if (o1 is TripVehicle)
                {
                    date1 = ((TripVehicle)o1).PickupDateUTC;
                }
                else if (o1 is TripActivity)
                {
                    date1 = ((TripActivity)o1).StartDateUTC;
                }
                if (o2 is TripLeg)
                {
                    date2 = ((TripLeg)o2).DepartureDateUTC;
                }
                else if (o2 is TripAccommodation)
                {
                    date2 = ((TripAccommodation)o2).StartDateUTC;
                }
                else if (o2 is TripVehicle)
                {
                    date2 = ((TripVehicle)o2).PickupDateUTC;
                }
                else if (o2 is TripActivity)
                {
                    date2 = ((TripActivity)o2).StartDateUTC;
                }

                return date1.CompareTo(date2);
            });
        }
    }
    
}

// The flight lookup, the flight and segment editors, their map buttons, leg actions and the location lookup,
// worked through the device stand-in against the travel service stand-in.

namespace Voyage.Tests
{
    public class LegScreenTests : ServerTestBase
    {
        private static readonly DateTime Day = new DateTime(DateTime.Today.Year + 1, 7, 5);
        private readonly Trip trip = new Trip { TripName = "Paris" };

        /// <summary>
        /// A device registered as RegisterActivity leaves it, with a trip on the service.
        /// </summary>
        public LegScreenTests(ServerFixture server) : base(server)
        {
            Registered();
            PreLoader.PreLoad();
            TravellerProcessor.FetchTravellerSettingsAsync();
            TravelTypeProcessor.FetchTravelTypesAsync();
            PreLoader.FetchAirlineAsync(false);
            OrmTrip.Save(trip);
            TripProcessor.SyncUploadTrips();
        }

        private static DateTime At(int hour, int minute) => Day.AddHours(hour).AddMinutes(minute);

        private static Location Place(string text)
        {
            return LocationProcessor.FetchLocationAsync(LocationProcessor.FetchSummaryLocationAsync(text)[0].LocationID);
        }

        /// <summary>
        /// A pending leg of the trip from 09:00 to 12:00 local on Day, stored as an editor saves it.
        /// </summary>
        private TripLeg Leg(string type, Location from, Location to)
        {
            TripLeg leg = new TripLeg { TripGUID = trip.TripGUID, TravelTypeID = OrmTravelType.Get(type).TravelTypeID, SyncStatus = "Pending",
                DepartureLocationID = from.LocationID, DepartureDate = At(9, 0), DepartureDateUTC = At(8, 0),
                ArrivalLocationID = to.LocationID, ArrivalDate = At(12, 0), ArrivalDateUTC = At(10, 0) };
            OrmTripLeg.Save(leg);
            return leg;
        }

        private static TripLeg Shown() => OrmTripLeg.Get(Driver.Top.Intent.GetStringExtra("TripLegGUID"));

        private static void LookUp(string field, string text)
        {
            Driver.Tap(field);
            Driver.Search(text);
            Driver.Item("listViewLocations", 0);
        }

        private static void When(string field, string time)
        {
            Driver.Tap(field);
            Driver.Date(Day.ToString("yyyy-MM-dd"));
            Driver.Time(time);
        }

        private void LookUpFlight(string number)
        {
            Driver.Start(typeof(ActivityFlight), "TripGUID=" + trip.TripGUID);
            Driver.Tap("textEditFlightAirline");
            Driver.Search("British");
            Driver.Item("tripsListView", 0);
            Driver.Type("textEditFlightNumber", number);
            Driver.Tap("textEditFlightDate");
            Driver.Date(Day.ToString("yyyy-MM-dd"));
            Driver.Tap("buttonLookup");
        }

        [Fact]
        public void FlightFlyingTwiceADayIsPickedAndSavedInEachAirportsLocalTime()
        {
            LookUpFlight("304");
            Assert.Contains("flightSegmentList (ListView): 2 rows", Driver.Screen());
            Driver.Item("flightSegmentList", 0);

            Assert.IsType<ActivityTripSegment>(Driver.Top);
            TripLeg leg = Shown();
            // The service answers in UTC: London in summer is UTC+1, Paris UTC+2.
            Assert.Equal((At(7, 15), At(6, 15), At(9, 30), At(7, 30)),
                (leg.DepartureDate, leg.DepartureDateUTC, leg.ArrivalDate, leg.ArrivalDateUTC));
            Assert.Equal((TravelType.TRAVEL_TYPE_COMMERCIAL_FLIGHT, "BA", "304"), (OrmTravelType.Get(leg.TravelTypeID).TravelTypeName,
                OrmTripLegProperty.Get(leg.TripLegGUID, "Airline Code").Value, OrmTripLegProperty.Get(leg.TripLegGUID, "Flight Number").Value));
        }

        [Fact]
        public void FlightWithOneMatchIsConfirmedThenSaved()
        {
            LookUpFlight("117");
            Assert.Contains("TextEditFlightArrivalAirport (TextView): John F. Kennedy International Airport", Driver.Screen());
            Driver.Menu("action_save");

            Assert.IsType<ActivityTripSegment>(Driver.Top);
            TripLeg leg = Shown();
            // New York in summer is UTC-4.
            Assert.Equal((At(8, 20), At(11, 20), At(15, 20)), (leg.DepartureDate, leg.ArrivalDate, leg.ArrivalDateUTC));
            Assert.Equal("117", OrmTripLegProperty.Get(leg.TripLegGUID, "Flight Number").Value);
        }

        [Fact]
        public void FlightLegIsEditedSavedAndDeletedOnTheService()
        {
            Location heathrow = Place("Heathrow");
            TripLeg leg = Leg("Commercial Flight", heathrow, heathrow);
            OrmTripLegProperty.Save(new TripLegProperty { TripLegGUID = leg.TripLegGUID, Key = "Airline Code", Value = "BA" });
            OrmTripLegProperty.Save(new TripLegProperty { TripLegGUID = leg.TripLegGUID, Key = "Flight Number", Value = "304" });
            Driver.Start(typeof(ActivityTrip), "GUID=" + trip.TripGUID);
            Driver.Item("TripListView", 1);
            Driver.Tap("trip_segment_flight_airline_value");
            Driver.Search("Air France");
            Driver.Item("tripsListView", 0);
            Driver.Type("trip_segment_flight_number_value", "1380");
            LookUp("trip_segment_flight_airport_end_value", "Gaulle");
            When("trip_segment_flight_date_end_value", "11:30");
            Driver.Menu("trip_segment_action_save");

            leg = OrmTripLeg.Get(leg.TripLegGUID);
            Assert.Equal(("Paris", At(11, 30), At(9, 30)), (OrmLocation.Get(leg.ArrivalLocationID).City, leg.ArrivalDate, leg.ArrivalDateUTC));
            Assert.Equal(("AF", "1380"), (OrmTripLegProperty.Get(leg.TripLegGUID, "Airline Code").Value, OrmTripLegProperty.Get(leg.TripLegGUID, "Flight Number").Value));
            TripLegProcessor.SyncUploadTripLegs();

            Driver.Back();
            Driver.Menu("trip_segment_action_delete");
            Driver.Dialog("Yes");
            TripLegProcessor.FetchTripLegsAsync(trip);
            Assert.Null(OrmTripLeg.Get(leg.TripLegGUID));
        }

        [Fact]
        public void OtherLegNeedsEachFieldThenIsSavedAndDeleted()
        {
            Driver.Start(typeof(ActivityTrip), "GUID=" + trip.TripGUID);
            Driver.Menu("menuTripAddSegment");
            Driver.Tap("buttonNewOther");
            Driver.Menu("trip_segment_toolbar_save");
            Assert.Contains("toast: Travel type is missing", Driver.Screen());
            Driver.Tap("textViewTravelType");
            Driver.Search("Ferry");
            Driver.Item("list", 0);
            LookUp("TextViewDepartureLocation", "Pancras");
            When("TextViewDepartureDate", "09:01");
            LookUp("TextViewArrivalLocation", "Gare du Nord");
            Driver.Menu("trip_segment_toolbar_save");
            Assert.Contains("toast: Arrival date is missing", Driver.Screen());
            When("TextViewArrivalDate", "12:20");
            Driver.Menu("trip_segment_toolbar_save");

            Assert.Contains("segementTypeLabel (TextView): 12:20 - Arrival | segmentLabel (TextView): Paris Gare du Nord", Driver.Screen());
            TripLeg leg = OrmTripLeg.GetAll(trip.TripGUID)[0];
            Assert.Equal(("Ferry", At(8, 1), At(10, 20)), (OrmTravelType.Get(leg.TravelTypeID).TravelTypeName, leg.DepartureDateUTC, leg.ArrivalDateUTC));
            Driver.Item("TripListView", 1);
            Driver.Menu("trip_segment_toolbar_delete");
            Driver.Dialog("Yes");
            Assert.Contains("TripListView (ListView): 0 rows", Driver.Screen());
        }

        [Fact]
        public void DepartureAndArrivalAreConfirmedFromTheEditorOnTheService()
        {
            TripLeg leg = Leg("Train", Place("Pancras"), Place("Gare du Nord"));
            TripLegProcessor.SyncUploadTripLegs();
            Driver.Start(typeof(ActivityTripSegment), "TripGUID=" + trip.TripGUID, "TripLegGUID=" + leg.TripLegGUID);
            Driver.Tap("TripSegmentButtonConfirm");
            Assert.Contains("toast: Departure confirmation successful", SettleUntil("successful"));
            Driver.Tap("TripSegmentButtonArrive");
            Assert.Contains("toast: Arrival confirmation successful", SettleUntil("successful"));

            OrmTripLeg.Delete(leg.TripLegGUID);
            TripLegProcessor.FetchTripLegsAsync(trip);
            Assert.Equal(("Confirmed", "Arrived"), (OrmTripLeg.Get(leg.TripLegGUID).ConfirmedStatus, OrmTripLeg.Get(leg.TripLegGUID).TripLegStatus));
            Driver.Start(typeof(ActivityTripSegment), "TripGUID=" + trip.TripGUID, "TripLegGUID=" + leg.TripLegGUID);
            Assert.DoesNotContain("TripSegmentButton", Driver.Screen());
        }

        [Fact]
        public void LegActionsAreHiddenUnlessTrackingIsActive()
        {
            Location heathrow = Place("Heathrow");
            TripLeg leg = Leg("Train", heathrow, heathrow);
            Holder.TravellerSettings.TravelTrackingType = "Passive";
            Driver.Start(typeof(ActivityTripSegment), "TripGUID=" + trip.TripGUID, "TripLegGUID=" + leg.TripLegGUID);

            Assert.DoesNotContain("TripSegmentButton", Driver.Screen());
        }

        [Fact]
        public void MapShowsAPlaceWithCoordinatesAndToastsOneWithout()
        {
            Location quay = new Location { LocationID = 990001, Place = "Quay", City = "Calais", Country = "France", Latitude = "", Longitude = "", TimeZone = "Romance Standard Time" };
            OrmLocation.Save(quay);
            TripLeg leg = Leg("Ferry", Place("Pancras"), quay);
            Driver.Start(typeof(ActivityTripSegment), "TripGUID=" + trip.TripGUID, "TripLegGUID=" + leg.TripLegGUID);

            Driver.Tap("ImageButtonDepartureMap");
            Assert.Contains("shown to another app: android.intent.action.VIEW geo:51.5319,-0.1263?q=51.5319,-0.1263(London St Pancras International)", Driver.Screen());
            Driver.Tap("ImageButtonArrivalMap");
            Assert.Contains("toast: Arrival location or coordinates are missing.", Driver.Screen());
        }

        [Fact]
        public void RailLookupSearchesOnlyStationsFromThreeLettersAndStoresThePick()
        {
            Driver.Start(typeof(ActivityTripSegment), "TripGUID=" + trip.TripGUID, "TravelType=Train");
            Driver.Tap("TextViewDepartureLocation");
            Driver.Search("Lo");
            Assert.Contains("listViewLocations (ListView): 0 rows", Driver.Screen());
            Driver.Search("London");
            Assert.Contains("listViewLocations (ListView): 1 rows", Driver.Screen());
            Driver.Item("listViewLocations", 0);

            Assert.Contains("TextViewDepartureLocation (TextView): London St Pancras International, London, United Kingdom", Driver.Screen());
            Assert.NotNull(OrmLocation.Get(LocationProcessor.FetchSummaryLocationAsync("Pancras")[0].LocationID));
        }
    }
}

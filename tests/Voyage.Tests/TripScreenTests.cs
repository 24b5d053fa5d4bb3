// Home's sync, a trip's itinerary, deleting a trip and the new-segment chooser, worked through the device
// stand-in against the travel service stand-in.

namespace Voyage.Tests
{
    public class TripScreenTests : ServerTestBase
    {
        public TripScreenTests(ServerFixture server) : base(server)
        {
            Registered();
            PreLoader.PreLoad();
            TravelTypeProcessor.FetchTravelTypesAsync();
        }

        private static int Find(string text) => LocationProcessor.FetchLocationAsync(LocationProcessor.FetchSummaryLocationAsync(text)[0].LocationID).LocationID;

        /// <summary>
        /// A Paris trip with a night train: London 22:30 on 10 July (21:30 UTC), Paris 01:45 on 11 July (23:45 UTC on the 10th).
        /// </summary>
        private static (Trip, TripLeg) NightTrain()
        {
            DateTime departs = new DateTime(2027, 7, 10, 21, 30, 0);
            Trip trip = new Trip { TripName = "Paris" };
            TripLeg leg = new TripLeg { TripGUID = trip.TripGUID, TravelTypeID = OrmTravelType.Get("Train").TravelTypeID,
                DepartureLocationID = Find("Pancras"), DepartureDateUTC = departs, DepartureDate = departs.AddHours(1),
                ArrivalLocationID = Find("Gare du Nord"), ArrivalDateUTC = departs.AddMinutes(135), ArrivalDate = departs.AddMinutes(255) };
            OrmTrip.Save(trip);
            OrmTripLeg.Save(leg);
            return (trip, leg);
        }

        [Fact]
        public void HomeUploadsANewTripWithItsLegOnResume()
        {
            (Trip trip, TripLeg leg) = NightTrain();

            Driver.Start(typeof(MainActivity));

            Assert.Equal("Synced", OrmTripLeg.Get(leg.TripLegGUID)?.SyncStatus);
            OrmTripLeg.Delete(leg.TripLegGUID);
            OrmTrip.Delete(trip.TripGUID);
            TripProcessor.FetchTripsAsync(TripProcessor.STATUS_NOT_STARTED);
            Assert.Equal(leg.ArrivalLocationID, OrmTripLeg.Get(leg.TripLegGUID).ArrivalLocationID);
        }

        [Fact]
        public void ItineraryGroupsByLocalDayAndARowOpensItsEditor()
        {
            (Trip trip, TripLeg leg) = NightTrain();

            Driver.Start(typeof(ActivityTrip), "GUID=" + trip.TripGUID);
            string screen = Driver.Screen();
            Assert.Contains("TripListView (ListView): 4 rows", screen);
            // The arrival falls on the 10th in UTC but is listed under its local day.
            Assert.Contains("[0] (TextView): Saturday, 10 July 2027", screen);
            Assert.Contains("[2] (TextView): Sunday, 11 July 2027", screen);
            Assert.Contains("[3] transportationIcon (ImageView): @train_icon | segementTypeLabel (TextView): 01:45 - Arrival", screen);

            Driver.Item("TripListView", 3);
            ActivityTripSegment editor = Assert.IsType<ActivityTripSegment>(Driver.Top);
            Assert.Equal(leg.TripLegGUID, editor.Intent.GetStringExtra("TripLegGUID"));
        }

        [Fact]
        public void ALegWithoutAnArrivalShowsTheErrorWhenTheItineraryIsShownAgain()
        {
            (Trip trip, TripLeg leg) = NightTrain();
            Driver.Start(typeof(ActivityTrip), "GUID=" + trip.TripGUID);
            leg.ArrivalDate = null;
            OrmTripLeg.Save(leg);

            Driver.Menu("menuTripAddSegment");
            Driver.Back();

            Assert.Contains("dialog: Error", Driver.Screen());
            Assert.IsType<ActivityTrip>(Driver.Top);
        }

        [Fact]
        public void DeleteOfflineKeepsTheTripThenOnlineDeletesItAndCloses()
        {
            (Trip trip, _) = NightTrain();
            TripProcessor.SyncUploadTrips();
            Driver.Start(typeof(TripsActivity));
            Driver.Item("tripsListView", 0);

            Xamarin.Essentials.Connectivity.Offline = true;
            Driver.Menu("menuTripDelete");
            Driver.Dialog("Yes");
            Assert.Contains("dialog: No Internet", Driver.Screen());
            Assert.IsType<ActivityTrip>(Driver.Top);
            Driver.Dialog("OK");

            Xamarin.Essentials.Connectivity.Offline = false;
            Driver.Menu("menuTripDelete");
            Driver.Dialog("Yes");
            Assert.IsType<TripsActivity>(Driver.Top);
            TripProcessor.FetchTripsAsync(TripProcessor.STATUS_NOT_STARTED);
            Assert.Null(OrmTrip.Get(trip.TripGUID));
        }

        [Fact]
        public void ChooserOpensTheEditorOfEachSegmentKind()
        {
            Trip trip = new Trip { TripName = "Paris" };
            OrmTrip.Save(trip);
            string screen = null;
            foreach (var (button, editor) in new[] { ("buttonNewActivity", typeof(ActivityTripActivity)), ("buttonNewCarRental", typeof(ActivityTripCarRental)),
                ("buttonNewFlight", typeof(ActivityFlight)), ("buttonNewHotel", typeof(ActivityTripHotel)), ("buttonNewOther", typeof(ActivityTripSegment)), ("buttonNewRail", typeof(ActivityTripSegment)) })
            {
                Driver.Start(typeof(NewTripSegmentActivity), "GUID=" + trip.TripGUID);
                Driver.Tap(button);
                Assert.IsType(editor, Driver.Top);
                Assert.Equal(trip.TripGUID, Driver.Top.Intent.GetStringExtra("TripGUID"));
                screen = Driver.Screen();
                Driver.Back();
            }
            // Rail, the last, presets the editor with the Train travel type.
            Assert.Contains("textViewTravelType (TextView): Train", screen);
        }
    }
}

// Hotel stays, car rentals and activities added, edited and deleted on their screens of a trip, worked
// through the device stand-in against the travel service stand-in.

namespace Voyage.Tests
{
    public class StayScreenTests : ServerTestBase
    {
        private readonly Trip trip = new Trip { TripName = "Paris" };

        public StayScreenTests(ServerFixture server) : base(server)
        {
            Registered(false);
            PreLoader.PreLoad();
            OrmTrip.Save(trip);
            TripProcessor.SyncUploadTrips();
            Driver.Start(typeof(ActivityTrip), "GUID=" + trip.TripGUID);
            Driver.Menu("menuTripAddSegment");
        }

        /// <summary>
        /// Taps the location field, searches the lookup and picks its first row.
        /// </summary>
        private static void Pick(string field, string text)
        {
            Driver.Tap(field);
            Driver.Search(text);
            Driver.Item("listViewLocations", 0);
        }

        /// <summary>
        /// Taps the date field and answers its date picker, then its time picker.
        /// </summary>
        private static void When(string field, string date, string time)
        {
            Driver.Tap(field);
            Driver.Date(date);
            Driver.Time(time);
        }

        [Fact]
        public void HotelStayIsAddedEditedCheckedInAndOutThenDeleted()
        {
            TravellerProcessor.FetchTravellerSettingsAsync();
            Driver.Tap("buttonNewHotel");
            Pick("textViewHotelLocationPlace", "Rive Gauche");
            When("textViewAccommodationCheckInDate", "2027-07-10", "15:00");
            When("textViewAccommodationCheckOutDate", "2027-07-12", "11:00");
            Driver.Menu("action_save");
            Assert.Contains("15:00 - Check In | segmentLabel (TextView): Hotel Rive Gauche", Driver.Screen());
            Driver.Item("TripListView", 1);
            When("textViewAccommodationCheckOutDate", "2027-07-13", "10:00");
            Driver.Menu("action_save");
            TripAccommodationProcessor.SyncUploadTripAccommodations();

            Driver.Item("TripListView", 1);
            Driver.Tap("buttonTripHotelCheckIn");
            Assert.Contains("toast: Check In confirmation successful", SettleUntil("toast:"));
            Driver.Tap("buttonTripHotelCheckOut");
            Assert.Contains("toast: Check Out confirmation successful", SettleUntil("toast:"));
            TripAccommodationProcessor.FetchTripAccommodationsAsync(trip);
            TripAccommodation stay = Assert.Single(OrmTripAccommodation.GetAll(trip.TripGUID));
            Assert.Equal((new DateTime(2027, 7, 13, 10, 0, 0), 1, 1), (stay.EndDate, stay.CheckedIn, stay.CheckedOut));

            Driver.Menu("action_cancel_travel");
            Driver.Dialog("Yes");
            Assert.IsType<ActivityTrip>(Driver.Top);
            TripAccommodationProcessor.FetchTripAccommodationsAsync(trip);
            Assert.Empty(OrmTripAccommodation.GetAll(trip.TripGUID));
        }

        [Fact]
        public void CarRentalIsAddedEditedAndDeleted()
        {
            Driver.Tap("buttonNewCarRental");
            Pick("textview_trip_pickup_location", "Heathrow Car");
            When("textview_trip_pickup_date", "2027-07-10", "09:00");
            Pick("textview_trip_dropoff_location", "Roissy");
            When("textview_trip_dropoff_date", "2027-07-12", "18:00");
            Driver.Menu("menu_trip_car_rental_save");
            Driver.Item("TripListView", 1);
            When("textview_trip_dropoff_date", "2027-07-13", "17:30");
            Driver.Menu("menu_trip_car_rental_save");
            TripVehicleProcessor.SyncUploadTripVehicles();
            TripVehicleProcessor.FetchTripVehiclesAsync(trip);

            TripVehicle rental = Assert.Single(OrmTripVehicle.GetAll(trip.TripGUID));
            // London is on UTC+1 and Paris on UTC+2 in July.
            Assert.Equal((new DateTime(2027, 7, 10, 8, 0, 0), new DateTime(2027, 7, 13, 15, 30, 0)), (rental.PickupDateUTC, rental.DropOffDateUTC));
            Driver.Item("TripListView", 1);
            Driver.Menu("menu_trip_car_rental_delete");
            Driver.Dialog("Yes");
            Assert.IsType<ActivityTrip>(Driver.Top);
            TripVehicleProcessor.FetchTripVehiclesAsync(trip);
            Assert.Empty(OrmTripVehicle.GetAll(trip.TripGUID));
        }

        [Fact]
        public void SavingBeforeTheLocationIsChosenStaysWithAToast()
        {
            Driver.Tap("buttonNewActivity");
            Driver.Menu("save");
            Assert.Contains("toast: Activity location is missing", Driver.Screen());
            Assert.IsType<ActivityTripActivity>(Driver.Top);
            Driver.Back();

            Driver.Menu("menuTripAddSegment");
            Driver.Tap("buttonNewCarRental");
            Pick("textview_trip_pickup_location", "Heathrow Car");
            Driver.Menu("menu_trip_car_rental_save");
            Assert.Contains("toast: Pick up or drop off location is missing", Driver.Screen());
            Assert.IsType<ActivityTripCarRental>(Driver.Top);
            Driver.Back();

            Driver.Menu("menuTripAddSegment");
            Driver.Tap("buttonNewHotel");
            Driver.Menu("action_save");
            Assert.Contains("toast: Hotel location is missing", Driver.Screen());
            Assert.IsType<ActivityTripHotel>(Driver.Top);
            Assert.Empty(OrmTripActivity.GetAll(trip.TripGUID));
            Assert.Empty(OrmTripVehicle.GetAll(trip.TripGUID));
        }

        /// <summary>
        /// Adds the dinner on the activity screen and uploads it; the trip screen is left on top.
        /// </summary>
        private TripActivity AddDinner()
        {
            Driver.Tap("buttonNewActivity");
            Driver.Type("editTextActivityDescription", "Dinner");
            Pick("textViewActivityLocation", "Rive Gauche");
            When("textViewActivityStartDate", "2027-07-10", "19:00");
            When("textViewActivityEndDate", "2027-07-10", "21:00");
            Driver.Menu("save");
            TripActivityProcessor.SyncUploadTripActivities();
            return Assert.Single(OrmTripActivity.GetAll(trip.TripGUID));
        }

        [Fact]
        public void ActivityIsAddedEditedAndDeletedThenTheScreenCloses()
        {
            TripActivity dinner = AddDinner();
            Driver.Item("TripListView", 1);
            Driver.Type("editTextActivityDescription", "Dinner cruise");
            Driver.Menu("save");
            TripActivityProcessor.SyncUploadTripActivities();
            // The local copy goes, so the edit is read back from the service.
            OrmTripActivity.Delete(dinner.TripActivityGUID);
            TripActivityProcessor.FetchTripActivityAsync(trip);
            Assert.Equal("Dinner cruise", Assert.Single(OrmTripActivity.GetAll(trip.TripGUID)).Description);

            Driver.Item("TripListView", 1);
            Driver.Menu("delete");
            Driver.Dialog("Yes");

            Assert.IsType<ActivityTrip>(Driver.Top);
            Assert.Empty(OrmTripActivity.GetAll(trip.TripGUID));
            TripActivityProcessor.FetchTripActivityAsync(trip);
            Assert.Empty(OrmTripActivity.GetAll(trip.TripGUID));
        }

        [Fact]
        public void ActivityDeletedOfflineStaysWithTheNoInternetDialog()
        {
            TripActivity dinner = AddDinner();
            Driver.Item("TripListView", 1);
            Xamarin.Essentials.Connectivity.Offline = true;
            Driver.Menu("delete");
            Driver.Dialog("Yes");

            Assert.Contains("dialog: No Internet", Driver.Screen());
            Assert.IsType<ActivityTripActivity>(Driver.Top);
            Assert.NotNull(OrmTripActivity.Get(dinner.TripActivityGUID));
        }
    }
}

namespace Voyage.Tests
{
    /// <summary>
    /// Screens worked through the device stand-in as a user would: menus, typing, searching, picking.
    /// </summary>
    public class ScreenTests : AppTestBase
    {
        public ScreenTests()
        {
            PreLoader.PreLoad();
        }

        [Fact]
        public void NewTripIsSavedAndOpensOnItsTripScreen()
        {
            Driver.Start(typeof(TripsActivity));
            Driver.Menu("newTrip");
            Driver.Type("editTextTripName", "Lisbon");
            Driver.Type("editTextTripDescription", "Spring break");
            Driver.Menu("menuBasicSave");

            ActivityTrip tripScreen = Assert.IsType<ActivityTrip>(Driver.Top);
            Assert.Equal("Spring break", OrmTrip.Get(tripScreen.Intent.GetStringExtra("GUID")).TripDescription);
            Driver.Back();
            Assert.Contains("nameEditText (TextView): Lisbon", Driver.Screen());
        }

        [Fact]
        public void AirlineSearchNarrowsTheRowsAndThePickReturnsToTheFlight()
        {
            OrmAirline.Save(new Airline { IATACode = "BA", ICAOCode = "BAW", Name = "British Airways" });
            OrmAirline.Save(new Airline { IATACode = "LH", ICAOCode = "DLH", Name = "Lufthansa" });
            Holder.AirlineList = OrmAirline.GetAll();
            Driver.Start(typeof(ActivityFlight));
            Driver.Tap("textEditFlightAirline");
            Assert.Contains("tripsListView (ListView): 2 rows", Driver.Screen());

            Driver.Search("brit");
            Assert.Contains("tripsListView (ListView): 1 rows", Driver.Screen());
            Driver.Item("tripsListView", 0);

            Assert.IsType<ActivityFlight>(Driver.Top);
            Assert.Contains("textEditFlightAirline (TextView): (BA)British Airways", Driver.Screen());

            // The picker opens when the field gains focus, not when the focus moves on.
            Driver.Focus("textEditFlightAirline");
            Assert.IsType<ActivityAirline>(Driver.Top);
            Driver.Back();
            Driver.Focus("textEditFlightNumber");
            Assert.IsType<ActivityFlight>(Driver.Top);
        }
    }
}

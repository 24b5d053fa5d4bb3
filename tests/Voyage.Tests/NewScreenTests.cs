// The launcher, home, setup wizard and new-location screens, worked through the device stand-in against the
// travel service stand-in.
using System;
using Android.StandIn;
using com.welvelor.data;
using com.welvelor.voyage;
using Com.WelveLor;
using TravelService;
using Xunit;

namespace Voyage.Tests
{
    public class NewScreenTests : AppTestBase, IClassFixture<ServerFixture>
    {
        private const string Anna = "6f1c2a9e-4b7d-4c1a-9a35-2d8e51b7c001";
        private readonly ServerFixture server;

        public NewScreenTests(ServerFixture server)
        {
            this.server = server;
            Driver.Reset();
        }

        /// <summary>
        /// A device registered and initialized as RegisterActivity leaves it.
        /// </summary>
        private void Registered()
        {
            Holder.Preferences.Edit().PutString("Username", "anna.lind").PutString("Password", "Fjord-2024")
                .PutString("Server", server.Server).PutBoolean("Initialized", true).Commit();
        }

        /// <summary>
        /// Runs the queued work until the screen shows the text (work on pool threads ends at its own pace).
        /// </summary>
        private static string SettleUntil(string text)
        {
            for (int i = 0; i < 50 && !Driver.Screen().Contains(text); i++)
            {
                Driver.Settle();
            }
            return Driver.Screen();
        }

        [Fact]
        public void LauncherSendsANewDeviceToRegister()
        {
            Driver.Start((string)null);

            Assert.IsType<RegisterActivity>(Driver.Top);
        }

        [Fact]
        public void LauncherStopsAnUnpaidTravellerUntilTheSubscriptionIsPaidThenGoesHome()
        {
            Registered();
            Driver.Start((string)null);
            Assert.IsType<ActivityNoSubscription>(Driver.Top);

            Driver.Tap("buttonSignUpLogin");
            Assert.IsType<ActivityNoSubscription>(Driver.Top);

            StandIn.SetSubscription(Anna, true);
            try
            {
                Driver.Tap("buttonSignUpLogin");
            }
            finally
            {
                StandIn.SetSubscription(Anna, false);
            }
            Assert.IsType<MainActivity>(Driver.Top);
        }

        [Fact]
        public void HomeConfirmsAPendingDepartureAndReloadsTheList()
        {
            Registered();
            PreLoader.PreLoad();
            TravellerProcessor.FetchTravellerSettingsAsync();
            Trip trip = new Trip { TripName = "Paris" };
            OrmTrip.Save(trip);
            TripProcessor.SyncUploadTrips();
            int heathrow = LocationProcessor.FetchSummaryLocationAsync("Heathrow", "Airport")[0].LocationID;
            LocationProcessor.FetchLocationAsync(heathrow);
            DateTime departure = DateTime.UtcNow.AddHours(2);
            TripLeg leg = new TripLeg { TripGUID = trip.TripGUID, TravelTypeID = 1, DepartureLocationID = heathrow, ArrivalLocationID = heathrow,
                DepartureDate = departure, DepartureDateUTC = departure, ArrivalDate = departure.AddHours(2), ArrivalDateUTC = departure.AddHours(2) };
            OrmTripLeg.Save(leg);

            Driver.Start(typeof(MainActivity));
            Assert.Contains("ButtonAction (Button): Confirm", Driver.Screen());
            Driver.Tap("ButtonAction", 0);

            Assert.Contains("toast: Departure confirmation successful", SettleUntil("successful"));
            Assert.Equal("Confirmed", OrmTripLeg.Get(leg.TripLegGUID).ConfirmedStatus);
            Assert.DoesNotContain("ButtonAction (Button)", Driver.Screen());
        }

        [Fact]
        public void WizardGoesThroughHomeCountryAndInsuranceToHome()
        {
            Registered();
            PreLoader.PreLoad();
            Holder.Settings = new AppSettings { WizardEnabled = true, WizardHomeCountryEnabled = true, WizardInsuranceEnabled = true };
            Driver.Start(typeof(ActivityWizard));
            Driver.Menu("nav_action");
            Assert.IsType<ActivityWizardInsurance>(Driver.Top);
            Driver.Type("editTextInsuranceProvider", "Nordic Assist");
            Driver.Type("editTextInsurancePolicy", "NA-4471");

            Xamarin.Essentials.Connectivity.Offline = true;
            Driver.Menu("nav_action");
            Assert.Contains("dialog: No Internet", Driver.Screen());
            Driver.Dialog("OK");
            Xamarin.Essentials.Connectivity.Offline = false;
            Driver.Menu("nav_action");

            Assert.IsType<MainActivity>(Driver.Top);
            Assert.Contains(StandIn.StoreOf(server.App).Kept["Documents"], d => (string)d["ID"] == "NA-4471" && (string)d["Details"] == "Nordic Assist");
        }

        [Fact]
        public void NewLocationIsStoredAndFoundByTheLookup()
        {
            Registered();
            PreLoader.PreLoad();
            LocationProcessor.FetchLocationTypesAsync();
            Driver.Start(typeof(ActivityLocationsLookup));
            Driver.Menu("action_addlocation");
            Driver.Menu("action_save");
            Assert.Contains("toast: Place is missing", Driver.Screen());

            Driver.Type("editTextPlace", "Casa Azul");
            Driver.Type("editTextCity", "Lisbon");
            Driver.Type("editTextCountry", "Portugal");
            Driver.Tap("textViewLocationType");
            Driver.Search("hotel");
            Driver.Item("list", 0);
            Driver.Tap("textViewTimeZone");
            Driver.Search("GMT Standard");
            Driver.Item("list", 0);
            Driver.Menu("action_save");

            Assert.IsType<ActivityLocationsLookup>(Driver.Top);
            Driver.Search("Casa Azul");
            Assert.Contains("[0] spinnerItemText (TextView): Casa Azul, Lisbon, Portugal", Driver.Screen());
            Location stored = OrmLocation.Get(LocationProcessor.FetchSummaryLocationAsync("Casa Azul")[0].LocationID);
            Assert.Equal(("Hotel", "GMT Standard Time"), (OrmLocationType.Get(stored.LocationTypeID).LocationTypeName, stored.TimeZone));
        }
    }
}

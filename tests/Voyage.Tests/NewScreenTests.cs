// The launcher, home, setup wizard and new-location screens, worked through the device stand-in against the
// travel service stand-in.
using System.Linq;
using System.Reflection;
using Android.Views;
using Android.Widget;
using com.welvelor.UI.Trip;
using TravelService;

namespace Voyage.Tests
{
    public class NewScreenTests : ServerTestBase
    {
        public NewScreenTests(ServerFixture server) : base(server)
        {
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
        public void AReusedHomeRowActsOnItsOwnLegAndDeviateRecordsADeviation()
        {
            Registered();
            PreLoader.PreLoad();
            TravellerProcessor.FetchTravellerSettingsAsync();
            Trip trip = new Trip { TripName = "Paris" };
            OrmTrip.Save(trip);
            int heathrow = LocationProcessor.FetchSummaryLocationAsync("Heathrow", "Airport")[0].LocationID;
            LocationProcessor.FetchLocationAsync(heathrow);
            TripLeg Departing(int hours)
            {
                DateTime departure = DateTime.UtcNow.AddHours(hours);
                TripLeg leg = new TripLeg { TripGUID = trip.TripGUID, TravelTypeID = 1, DepartureLocationID = heathrow, ArrivalLocationID = heathrow,
                    DepartureDate = departure, DepartureDateUTC = departure, ArrivalDate = departure.AddHours(2), ArrivalDateUTC = departure.AddHours(2) };
                OrmTripLeg.Save(leg);
                return leg;
            }
            TripLeg first = Departing(2), second = Departing(3), later = Departing(10);
            TripProcessor.SyncUploadTrips();
            TripLegProcessor.SyncUploadTripLegs();
            Driver.Start(typeof(MainActivity));
            ListView list = Driver.Top.FindViewById<ListView>(Resource.Id.homeListView);
            HomeAdapter adapter = (HomeAdapter)list.Adapter;
            int Departure(TripLeg leg) => Enumerable.Range(0, adapter.Count)
                .First(i => adapter[i] is SegmentPart part && ((TripLeg)part.TripSegement).TripLegGUID == leg.TripLegGUID && part.SegmentType == "Start");

            // A list reuses a row's view for another row, as Android does when it scrolls.
            View row = adapter.GetView(Departure(first), null, list);
            adapter.GetView(Departure(later), row, list);
            Assert.Equal(ViewStates.Invisible, row.FindViewById(Resource.Id.ButtonActionDeviate).Visibility);
            adapter.GetView(Departure(second), row, list);
            typeof(View).GetMethod("PerformClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(row.FindViewById(Resource.Id.ButtonActionDeviate), null);

            Assert.Contains("toast: Deviation successful", SettleUntil("successful"));
            Assert.Equal(("Deviation", "N/A"), (OrmTripLeg.Get(second.TripLegGUID).ConfirmedStatus, OrmTripLeg.Get(first.TripLegGUID).ConfirmedStatus));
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

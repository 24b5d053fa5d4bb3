// The subscription, sign-up, device registration, reference data and flight lookup, through the processors
// against the travel service stand-in.
using System.Collections.Generic;
using System.Text.Json.Nodes;
using com.welvelor.data.Tax.Rule.CountryRule;
using com.welvelor.Processor;
using TravelService;

namespace Voyage.Tests
{
    public class AccountProcessorTests : ServerTestBase
    {
        public AccountProcessorTests(ServerFixture server) : base(server)
        {
            Registered(false);
            PreLoader.PreLoad();
        }

        [Fact]
        public void SubscriptionIsStoredUnpaidAndValidOncePaid()
        {
            SubscriptionProcessor.SyncSubscription();
            Assert.False(OrmSubscription.Get().ServiceImmigration);

            StandIn.SetSubscription(Anna, true);
            try
            {
                SubscriptionProcessor.SyncSubscription();
            }
            finally
            {
                StandIn.SetSubscription(Anna, false);
            }

            Subscription stored = OrmSubscription.Get();
            Assert.True(stored.ServiceImmigration);
            Assert.True(stored.ValidTo >= DateTime.UtcNow.Date);
        }

        [Fact]
        public void SignUpSucceedsThenSaysTheEmailExists()
        {
            Assert.Equal("Success", SubscriptionProcessor.SignUp("Cara", "Diaz", "cara.diaz@example.org"));
            Assert.Equal("Exists", SubscriptionProcessor.SignUp("Cara", "Diaz", "cara.diaz@example.org"));
        }

        [Fact]
        public void DeviceIsRegisteredOnlyWithTheRightPassword()
        {
            TrackingProcessor.Register("anna.lind", "Fjord-2024", "device-1", server.Server);

            Assert.Contains(StandIn.StoreOf(server.App).Kept["Devices"], d => (string)d["DeviceID"] == "device-1");
            Assert.ThrowsAny<Exception>(() => TrackingProcessor.Register("anna.lind", "wrong", "device-2", server.Server));
        }

        [Fact]
        public void TravellerSettingsStatesAndTravelTypesAreStoredAndHeld()
        {
            TravellerProcessor.FetchTravellerSettingsAsync();
            GeographyProcessor.FetchCountryStateAsync();
            GeographyProcessor.FetchCountryStateAsync();
            TravelTypeProcessor.FetchTravelTypesAsync();

            Assert.Equal("Active", Holder.TravellerSettings.TravelTrackingType);
            Assert.Equal("Active", OrmTravellerSettings.Get().TravelTrackingType);
            // The second download replaces each country's states rather than adding them again.
            Assert.Equal(3, OrmCountryState.GetByCountryCode("USA").Count);
            Assert.Equal("New York", OrmCountryState.GetByCountryCodeStateCode("USA", "NY").StateName);
            Assert.Equal(10, Holder.TravelTypeDictionary.Count);
            Assert.Equal(TravelType.TRAVEL_TYPE_COMMERCIAL_FLIGHT, Holder.TravelTypeCommercialFlight.TravelTypeName);
        }

        [Fact]
        public void SettingsDownloadedAgainAreKeptAsOneRow()
        {
            SettingsProcessor.FetchSettingsAsync();
            SettingsProcessor.FetchSettingsAsync();

            using (var database = new SQLite.SQLiteConnection(System.IO.Path.Combine(DataFolder, "VMVault.db3")))
            {
                Assert.Equal(1, database.Table<AppSettings>().Count());
            }
            Assert.Equal(Holder.Settings.CustomerID, OrmAppSettings.Get().CustomerID);
        }

        [Fact]
        public void FlightLookupByIataOrIcaoStoresEachFlightFound()
        {
            DateTime date = DateTime.UtcNow.Date.AddDays(7);

            Assert.Single(FlightInfoProcessor.FetchFlightInfoAsync(date, "117", "BA", "BAW"));
            // An airline without an IATA code is looked up by its ICAO code.
            FlightInfo byIcao = Assert.Single(FlightInfoProcessor.FetchFlightInfoAsync(date, "117", null, "BAW"));
            List<FlightInfo> both = FlightInfoProcessor.FetchFlightInfoAsync(date, "304", "BA");

            Assert.Equal(2, both.Count);
            Assert.Equal(2, OrmFlightInfo.Get(date, "304", "BA").Count);
            Assert.Equal(("LHR", "JFK", date), (OrmFlightInfo.Get(byIcao.FlightInfoID).DepartureAirport, byIcao.ArrivalAirport, byIcao.TravelDate));
        }
    }
}

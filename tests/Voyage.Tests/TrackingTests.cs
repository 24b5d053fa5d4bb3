// Location check-in: fixes given to Home by the device's `location` command, against the travel service stand-in.
using System.Linq;
using TravelService;

namespace Voyage.Tests
{
    public class TrackingTests : ServerTestBase
    {
        private const string Device = "351234567890123";

        public TrackingTests(ServerFixture server) : base(server)
        {
            Registered();
            Holder.Preferences.Edit().PutString("DeviceID", Device).PutBoolean("TrackingEnabled", true).Commit();
            PreLoader.PreLoad();
            PreLoader.RefreshCountryAsync(false);
            AlertProcessor.FetchActiveAlertsAsync();
            Driver.Start(typeof(MainActivity));
        }

        private int CheckIns => StandIn.StoreOf(server.App).Kept["CheckIns"].Count(c => (string)c["DeviceID"] == Device);

        [Fact]
        public void FixInFranceIsSentAndMakesFranceTheCurrentCountryForAlerts()
        {
            Driver.Run("battery 45 50");
            Driver.Run("location 48.8566 2.3522");

            Assert.Equal("FRA", Holder.Preferences.GetString("Current Country", null));
            TrackingPosition position = Assert.Single(OrmTrackingPosition.GetAll());
            Assert.Equal((TrackingPosition.STATUS_SENT, "Paris", "France", 90), (position.Status, position.City, position.Country, position.BatteryLevel));
            Assert.Contains(StandIn.StoreOf(server.App).Kept["CheckIns"], c => (string)c["DeviceID"] == Device && (string)c["TrackingPosition"]["GUID"] == position.GUID);
            Driver.Menu("menu_alerts");
            Assert.Contains("Rail services across France are heavily disrupted.", Driver.Screen());
        }

        [Fact]
        public void FixWithPrivacyTurnedOnChangesNothing()
        {
            int before = CheckIns;
            Driver.Menu("menu_settings");
            Driver.Tap("buttonPrivacy");
            Driver.Back();
            Driver.Run("location 48.8566 2.3522");

            Assert.Null(Holder.Preferences.GetString("Current Country", null));
            Assert.Empty(OrmTrackingPosition.GetAll());
            Assert.Equal(before, CheckIns);
        }
    }
}

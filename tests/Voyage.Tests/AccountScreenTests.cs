// Registering the device, signing up, the privacy setting and the battery level, worked through the device
// stand-in against the travel service stand-in.
using TravelService;

namespace Voyage.Tests
{
    public class AccountScreenTests : ServerTestBase
    {
        public AccountScreenTests(ServerFixture server) : base(server)
        {
            Registered();
            PreLoader.PreLoad();
        }

        [Fact]
        public void SignUpShowsTheSuccessScreenThenRegisterAndSaysWhenTheEmailIsTaken()
        {
            // The second sign-up with the same email stays on its screen and says so.
            for (int i = 0; i < 2; i++)
            {
                Driver.Start(typeof(ActivitySignUp));
                Driver.Type("editTextFirstName", "Dev");
                Driver.Type("editTextLastName", "Patel");
                Driver.Type("editTextEmailAddress", "dev.patel@example.org");
                Driver.Tap("buttonSignUp");
            }
            Assert.Contains("textViewSignUpFailed (TextView): A user with that email address already exists.", Driver.Screen());
            Driver.Back();

            Assert.IsType<ActivitySignUpSuccess>(Driver.Top);
            Driver.Tap("buttonSignUpLogin");
            Assert.IsType<RegisterActivity>(Driver.Top);
            Assert.Single(StandIn.StoreOf(server.App).Kept["SignUps"], s => (string)s["EmailAddress"] == "dev.patel@example.org");
        }

        [Fact]
        public void PrivacyIsTurnedOnKeptAndTurnedOff()
        {
            Driver.Start(typeof(ActivitySettings));
            Driver.Tap("buttonPrivacy");
            Driver.Back();
            Assert.True(Holder.Preferences.GetBoolean("Privacy Enabled", false));

            Driver.Start(typeof(ActivitySettings));
            Assert.Contains("TextViewSettingsPrivacySummary (TextView): Privacy Enabled", Driver.Screen());
            Driver.Tap("buttonPrivacy");

            Assert.Contains("TextViewSettingsPrivacySummary (TextView): Privacy Disabled", Driver.Screen());
            Assert.False(Holder.Preferences.GetBoolean("Privacy Enabled", true));
        }

        [Fact]
        public void HomeRecordsTheBatteryLevelAsAWholePercentRoundedDown()
        {
            Driver.Start(typeof(MainActivity));
            Driver.Run("battery 2 3");

            Assert.Equal(66, Holder.Preferences.GetInt("BatteryLevel", -1));
        }
    }

    /// <summary>
    /// RegisterActivity always signs in at prod-api.example, so this class's server listens on 127.0.0.1:443.
    /// A test cannot take /tmp/voyage-443.lock itself: this is the only class that binds 443, and the whole
    /// run (`flock /tmp/voyage-443.lock bash run.sh test`) holds the lock.
    /// </summary>
    public sealed class Port443Fixture : ServerFixture
    {
        public Port443Fixture() : base("https://127.0.0.1:443")
        {
        }
    }

    public class RegisterScreenTests : AppTestBase, IClassFixture<Port443Fixture>
    {
        private readonly Port443Fixture server;

        public RegisterScreenTests(Port443Fixture server)
        {
            this.server = server;
        }

        [Fact]
        public void WrongPasswordFailsThenTheRightOneRegistersDownloadsAndStartsTheWizard()
        {
            Driver.Start(typeof(RegisterActivity));
            Driver.Type("editTextUsername", "Anna.Lind");
            Driver.Type("editTextPassword", "wrong");
            Driver.Tap("buttonRegister");
            Assert.Contains("toast: Registration failed.", Driver.Screen());
            Assert.IsType<RegisterActivity>(Driver.Top);

            Driver.Type("editTextPassword", "Fjord-2024");
            Driver.Tap("buttonRegister");

            Assert.IsType<ActivityWizardHomeCountry>(Driver.Top);
            Assert.Equal(("anna.lind", "prod-api.example", true), (Holder.Preferences.GetString("Username", null),
                Holder.Preferences.GetString("Server", null), Holder.Preferences.GetBoolean("Initialized", false)));
            Assert.Contains(StandIn.StoreOf(server.App).Kept["Devices"], d => (string)d["DeviceID"] == Holder.Preferences.GetString("DeviceID", null));
            Assert.Equal("Active", OrmTravellerSettings.Get().TravelTrackingType);
            Assert.NotNull(OrmSubscription.Get());
            Assert.NotEmpty(OrmAirline.GetAll());
        }
    }
}

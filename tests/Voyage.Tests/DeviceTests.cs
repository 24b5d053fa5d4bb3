using System.IO;

namespace Voyage.Tests
{
    /// <summary>
    /// A device session typed as a user would, through the device's own command interpreter.
    /// </summary>
    public class DeviceTests : AppTestBase
    {
        [Fact]
        public void SessionAddsATripThatTheTripsListShows()
        {
            PreLoader.PreLoad();
            var output = new StringWriter();

            Device.Phone.Session(new StringReader(string.Join("\n",
                "start TripsActivity",
                "menu newTrip",
                "type editTextTripName Lisbon",
                "type editTextTripDescription Spring break",
                "menu menuBasicSave",
                "back",
                "quit",
                "menu newTrip")), output);

            string session = output.ToString();
            Assert.DoesNotContain("error", session);
            string lastScreen = session.Substring(session.LastIndexOf("> back"));
            Assert.Contains("TripsActivity", lastScreen);
            Assert.Contains("Lisbon", lastScreen);
            Assert.IsType<TripsActivity>(Driver.Top);
        }
    }
}

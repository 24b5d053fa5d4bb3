// The countries list, the country guide and the current country's alerts, worked through the device stand-in
// against the travel service stand-in.

namespace Voyage.Tests
{
    public class CountryScreenTests : ServerTestBase
    {
        public CountryScreenTests(ServerFixture server) : base(server)
        {
            Registered(false);
            PreLoader.PreLoad();
            PreLoader.RefreshCountryAsync(false);
        }

        [Fact]
        public void SearchedCountryOpensItsDownloadedGuide()
        {
            Driver.Start(typeof(CountriesActivity));
            Driver.Search("fra");
            Driver.Item("countriesListView", 0);

            Assert.Contains("# CountryGuideActivity: PELRAVEL Travel - France", SettleUntil("CountryGuideActivity"));
            Assert.Equal("Paris.", OrmCountryProfileData.GetAll(OrmCountryProfile.Get("FRA"))["Capital"].Value);
            Assert.Contains(OrmAlert.GetByCountry(Holder.CountryDictionary["FRA"]), a => a.AlertID == 9001);
        }

        [Fact]
        public void GuideNotYetDownloadedSaysThereIsNoInternetOffline()
        {
            Xamarin.Essentials.Connectivity.Offline = true;
            Driver.Start(typeof(CountriesActivity));
            Driver.Search("japan");
            Driver.Item("countriesListView", 0);

            Assert.Contains("dialog: No Internet", SettleUntil("dialog: No Internet"));
            Assert.IsType<CountriesActivity>(Driver.Top);
            Assert.Null(OrmCountryProfile.Get("JPN"));
        }

        [Fact]
        public void GuideTopicTileOpensItsCardAndThePagerShowsTheAlerts()
        {
            Country france = Holder.CountryDictionary["FRA"];
            CountryProfileProcessor.FetchCountryProfilesAsync(france);
            AlertProcessor.FetchCountryAlertsAsync(france);
            Driver.Start(typeof(CountryGuideActivity), "Country=FRA");
            Assert.Contains("description (TextView): France is a republic in western Europe", Driver.Screen());
            Assert.Contains("[2] categoryIcon (ImageView): @capital | categoryHeader (TextView): Capital", Driver.Screen());

            Driver.Item("Summary", 2);
            Assert.Contains("page 3 of 10 Capital\ndescription (TextView): Paris.", Driver.Screen());
            Driver.Page(1);
            Assert.Contains("textView1 (TextView): France | textView3 (TextView): Rail services across France are heavily disrupted.", Driver.Screen());
        }

        [Fact]
        public void CurrentCountrysAlertsAreShownUntilCleared()
        {
            // As the location check-in leaves it: the current country's ISO3 code.
            Holder.Preferences.Edit().PutString("Current Country", "GBR").Commit();
            PreLoader.PreLoad();
            AlertProcessor.FetchActiveAlertsAsync();
            Driver.Start(typeof(AlertActivity));
            Assert.Contains("textView3 (TextView): Long security queues at Heathrow Terminal 5.", Driver.Screen());

            Driver.Menu("clearAlerts");
            Assert.Contains("alertsListView (ListView): 0 rows", Driver.Screen());
            Driver.Back();
            Driver.Start(typeof(AlertActivity));
            Assert.Contains("alertsListView (ListView): 0 rows", Driver.Screen());
            Assert.Equal("Cleared", OrmAlert.Get(9002).ReadStatus);
        }
    }
}

// Tests against the stand-in for the travel service prod-api.example, through the first commit's code.
using System.Linq;
using System.Text.RegularExpressions;

namespace Voyage.Tests
{
    /// <summary>
    /// Sign-in, the traveller lookup, the airline and country downloads and the retry after a stale ticket,
    /// each as PreLoader does it against the travel service stand-in.
    /// </summary>
    public class ServerTests : ServerTestBase
    {
        public ServerTests(ServerFixture server) : base(server)
        {
            Registered(false);
        }

        [Fact]
        public void AuthenticateWithTheRightPasswordKeepsTheTicket()
        {
            string ticket = PreLoader.Authenticate();

            Assert.Matches(new Regex("^[0-9a-f]{32}$"), ticket);
            Assert.Equal(ticket, Holder.Token);
            Assert.Equal(ticket, Holder.Preferences.GetString("token", null));
            Assert.True(Holder.Preferences.GetBoolean("Authorized", false));
        }

        [Fact]
        public void AuthenticateWithAWrongPasswordIsRefused()
        {
            Holder.Preferences.Edit().PutString("Password", "wrong").Commit();

            Assert.Null(PreLoader.Authenticate());
            Assert.Null(Holder.Token);
            Assert.False(Holder.Preferences.GetBoolean("Authorized", true));
        }

        [Fact]
        public void GetTavellerStoresTheTravellersIds()
        {
            PreLoader.Authenticate();

            PreLoader.GetTaveller("anna.lind");

            Assert.Equal(Anna, Holder.Preferences.GetString("TravellerGUID", null));
            Assert.Equal(5001, Holder.Preferences.GetInt("TravellerID", -1));
            Assert.Equal("c0a1b2c3-d4e5-4f60-8a71-92b3c4d5e101", Holder.Preferences.GetString("CustomerGUID", null));
            Assert.Equal(101, Holder.Preferences.GetInt("CustomerID", -1));
        }

        [Fact]
        public void FetchAirlinesSavesEveryAirline()
        {
            OrmAirline.Initialize();
            PreLoader.Authenticate();

            PreLoader.FetchAirlineAsync(false);

            Assert.Equal(12, OrmAirline.GetAll().Count);
            Airline british = OrmAirline.GetAll().Single(a => a.IATACode == "BA");
            Assert.Equal(("BAW", "British Airways"), (british.ICAOCode, british.Name));
        }

        [Fact]
        public void RefreshCountriesSavesEveryCountry()
        {
            OrmCountry.Initialize();
            PreLoader.Authenticate();

            PreLoader.RefreshCountryAsync(false);

            Assert.Equal(13, OrmCountry.GetAll().Count);
            Country japan = OrmCountry.GetByCountryCode("JPN");
            Assert.Equal(("JP", "Japan"), (japan.ISOCode2, japan.Name));
        }

        [Fact]
        public void AStaleTicketIsRefusedThenSignedInAgainAndRetried()
        {
            OrmCountry.Initialize();
            Holder.Token = "0123456789abcdef0123456789abcdef";

            PreLoader.RefreshCountryAsync(false);

            Assert.Equal(13, OrmCountry.GetAll().Count);
            Assert.NotEqual("0123456789abcdef0123456789abcdef", Holder.Token);
            Assert.Equal(Holder.Token, Holder.Preferences.GetString("token", null));
        }
    }
}

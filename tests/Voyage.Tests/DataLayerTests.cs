using System.IO;

namespace Voyage.Tests
{
    /// <summary>
    /// The data layer as the app uses it: start-up tables and defaults, trip dates, the pending queries and
    /// the leg properties a leg is uploaded with.
    /// </summary>
    public class DataLayerTests : AppTestBase
    {
        public DataLayerTests()
        {
            PreLoader.PreLoad();
        }

        [Fact]
        public void PreLoadCreatesTablesAndDefaultsPrivacyOnlyWhenAbsent()
        {
            Assert.True(File.Exists(Path.Combine(DataFolder, "VMVault.db3")));
            Assert.Empty(OrmTrip.GetAll());
            Assert.True(Holder.Preferences.Contains("Privacy Enabled"));
            Assert.False(Holder.Preferences.GetBoolean("Privacy Enabled", true));

            Holder.Preferences.Edit().PutBoolean("Privacy Enabled", true).Commit();
            PreLoader.PreLoad();
            Assert.True(Holder.Preferences.GetBoolean("Privacy Enabled", false));
        }

        [Fact]
        public void RecalculateDatesSpansLegsAndStays()
        {
            Trip trip = new Trip { TripName = "Rome" };
            OrmTrip.Save(trip);
            DateTime start = new DateTime(2027, 3, 1, 9, 0, 0);
            OrmTripLeg.Save(new TripLeg { TripGUID = trip.TripGUID, DepartureDate = start.AddDays(1), ArrivalDate = start.AddDays(1).AddHours(2) });
            OrmTripLeg.Save(new TripLeg { TripGUID = trip.TripGUID, DepartureDate = start.AddDays(6), ArrivalDate = start.AddDays(6).AddHours(2) });
            OrmTripAccommodation.Save(new TripAccommodation { TripGUID = trip.TripGUID, StartDate = start, EndDate = start.AddDays(5) });

            trip.RecalculateDates();

            Trip stored = OrmTrip.Get(trip.TripGUID);
            Assert.Equal(start, stored.StartDate);
            Assert.Equal(start.AddDays(6).AddHours(2), stored.EndDate);
        }

        [Fact]
        public void PendingQueriesPickLegsAndStaysDueNow()
        {
            DateTime now = DateTime.UtcNow;
            TripLeg due = new TripLeg { DepartureDateUTC = now.AddHours(1), ArrivalDateUTC = now.AddHours(3), ConfirmedStatus = TripLeg.TRIPLEG_CONFIRMEDSTATUS_UNCONFIRMED };
            TripLeg later = new TripLeg { DepartureDateUTC = now.AddDays(2), ArrivalDateUTC = now.AddDays(2).AddHours(2), ConfirmedStatus = TripLeg.TRIPLEG_CONFIRMEDSTATUS_UNCONFIRMED };
            TripLeg landing = new TripLeg { DepartureDateUTC = now.AddDays(-1), ArrivalDateUTC = now.AddDays(-1), ConfirmedStatus = TripLeg.TRIPLEG_CONFIRMEDSTATUS_CONFIRMED, TripLegStatus = TripLeg.TRIPLEG_STATUS_PENDINGARRIVAL };
            OrmTripLeg.Save(due);
            OrmTripLeg.Save(later);
            OrmTripLeg.Save(landing);
            TripAccommodation arriving = new TripAccommodation { StartDateUTC = now.AddHours(2), EndDateUTC = now.AddDays(2), StartDate = now.AddHours(2), EndDate = now.AddDays(2) };
            // Ended an hour ago in Tokyo, where the local clock is nine hours ahead.
            TripAccommodation leaving = new TripAccommodation { StartDateUTC = now.AddDays(-3), EndDateUTC = now.AddHours(-1), StartDate = now.AddDays(-3).AddHours(9), EndDate = now.AddHours(8), CheckedIn = 1 };
            OrmTripAccommodation.Save(arriving);
            OrmTripAccommodation.Save(leaving);

            Assert.Equal(due.TripLegGUID, Assert.Single(OrmTripLeg.GetPendingDeparture()).TripLegGUID);
            Assert.Equal(landing.TripLegGUID, Assert.Single(OrmTripLeg.GetPendingArrival()).TripLegGUID);
            Assert.Equal(arriving.TripAccommodationGUID, Assert.Single(OrmTripAccommodation.GetPendingCheckIns()).TripAccommodationGUID);
            Assert.Equal(leaving.TripAccommodationGUID, Assert.Single(OrmTripAccommodation.GetPendingCheckOuts()).TripAccommodationGUID);
        }

        [Fact]
        public void LegPropertiesAreFoundByLegAndKeepAChangedValue()
        {
            string legGuid = Guid.NewGuid().ToString();
            OrmTripLegProperty.Save(new TripLegProperty { TripLegGUID = legGuid, Key = "FlightNumber", Value = "101" });
            OrmTripLegProperty.Save(new TripLegProperty { TripLegGUID = legGuid, Key = "AirlineCode", Value = "NB" });

            OrmTripLegProperty.Save(new TripLegProperty { TripLegGUID = legGuid, Key = "FlightNumber", Value = "202" });

            Assert.Equal(2, OrmTripLegProperty.GetAll(legGuid).Count);
            Assert.Equal("202", OrmTripLegProperty.Get(legGuid, "FlightNumber").Value);

            OrmTripLegProperty.Delete(legGuid);
            Assert.Empty(OrmTripLegProperty.GetAll(legGuid));
        }

        [Fact]
        public void AnOngoingActivityIsListedAndTheSoonestRentalIsNext()
        {
            DateTime now = DateTime.UtcNow;
            // Ends in two hours in New York, where the local clock is five hours behind.
            TripActivity tour = new TripActivity { StartDateUTC = now.AddHours(-1), EndDateUTC = now.AddHours(2), StartDate = now.AddHours(-6), EndDate = now.AddHours(-3) };
            OrmTripActivity.Save(tour);
            TripVehicle soon = new TripVehicle { PickupDateUTC = now.AddDays(1), DropOffDateUTC = now.AddDays(2) };
            OrmTripVehicle.Save(soon);
            OrmTripVehicle.Save(new TripVehicle { PickupDateUTC = now.AddDays(5), DropOffDateUTC = now.AddDays(6) });

            Assert.Contains(com.welvelor.UI.Trip.SegmentProcessor.GetNextEvents(), e => e is com.welvelor.UI.Trip.SegmentPart part && part.TripSegement is TripActivity);
            Assert.Equal(soon.TripVehicleGUID, OrmTripVehicle.GetNext().TripVehicleGUID);
        }

        [Fact]
        public void AnAlertWithoutReadStatusIsListedForItsCountry()
        {
            OrmAlert.Save(new Alert { AlertID = 7001, Country = "FRA", AlertDateTime = DateTime.UtcNow, ReadStatus = null });

            Assert.Contains(OrmAlert.GetByCountry(new Country { ISOCode3 = "FRA" }), a => a.AlertID == 7001);
        }

        [Fact]
        public void AnAirlineSavedAgainUnderItsNameIsUpdated()
        {
            OrmAirline.Save(new Airline { IATACode = "NB", ICAOCode = "NBX", Name = "Nordbird" });
            OrmAirline.Save(new Airline { IATACode = "NQ", ICAOCode = "NQX", Name = "Nordbird" });

            Assert.Equal("NQX", Assert.Single(OrmAirline.GetAll()).ICAOCode);
        }
    }
}

// Trips, their legs, stays, activities and rentals, the home list and the country guide, through the
// processors against the travel service stand-in.
using System.Collections.Generic;
using com.welvelor;
using com.welvelor.UI.Trip;

namespace Voyage.Tests
{
    public class TripProcessorTests : ServerTestBase
    {
        public TripProcessorTests(ServerFixture server) : base(server)
        {
            Registered(false);
            PreLoader.PreLoad();
        }

        private static int Find(string text, string type) => LocationProcessor.FetchSummaryLocationAsync(text, type)[0].LocationID;

        private static void UploadPending()
        {
            TripProcessor.SyncUploadTrips();
            TripLegProcessor.SyncUploadTripLegs();
            TripAccommodationProcessor.SyncUploadTripAccommodations();
            TripActivityProcessor.SyncUploadTripActivities();
            TripVehicleProcessor.SyncUploadTripVehicles();
        }

        [Fact]
        public void PendingTripIsUploadedThenFetchedWithLocalTimesAndARentalDeleted()
        {
            // In July London is on UTC+1 and Paris on UTC+2.
            DateTime utc = new DateTime(2027, 7, 10, 6, 15, 0);
            int hotel = Find("Rive Gauche", "Hotel");
            Trip trip = new Trip { TripName = "Paris" };
            TripLeg leg = new TripLeg { TripGUID = trip.TripGUID, TravelTypeID = 1, DepartureLocationID = Find("Heathrow", "Airport"),
                ArrivalLocationID = Find("Charles de Gaulle", "Airport"), DepartureDateUTC = utc, ArrivalDateUTC = utc.AddMinutes(75) };
            TripAccommodation stay = new TripAccommodation { TripGUID = trip.TripGUID, LocationID = hotel, StartDateUTC = utc.AddHours(6), EndDateUTC = utc.AddDays(3) };
            TripActivity dinner = new TripActivity { TripGUID = trip.TripGUID, LocationID = hotel, Description = "Dinner", StartDateUTC = utc.AddHours(12), EndDateUTC = utc.AddHours(14) };
            TripVehicle rental = new TripVehicle { TripGUID = trip.TripGUID, PickupLocationID = Find("Roissy", "Car Rental"),
                DropOffLocationID = Find("Heathrow Car", "Car Rental"), PickupDateUTC = utc.AddDays(3), DropOffDateUTC = utc.AddDays(4) };
            OrmTrip.Save(trip);
            OrmTripLeg.Save(leg);
            OrmTripAccommodation.Save(stay);
            OrmTripActivity.Save(dinner);
            OrmTripVehicle.Save(rental);

            UploadPending();

            Assert.Empty(OrmTrip.GetPending());
            Assert.Empty(OrmTripLeg.GetPending());
            Assert.Empty(OrmTripAccommodation.GetPending());
            Assert.Empty(OrmTripActivity.GetPending());
            Assert.Empty(OrmTripVehicle.GetPending());
            // The local copies go, so what follows comes from the service.
            OrmTripLeg.Delete(leg.TripLegGUID);
            OrmTripAccommodation.Delete(stay.TripAccommodationGUID);
            OrmTripActivity.Delete(dinner.TripActivityGUID);
            OrmTripVehicle.Delete(rental.TripVehicleGUID);

            TripProcessor.FetchTripsAsync(TripProcessor.STATUS_NOT_STARTED);

            TripLeg fetchedLeg = OrmTripLeg.Get(leg.TripLegGUID);
            Assert.Equal((utc.AddHours(1), utc.AddMinutes(75).AddHours(2)), (fetchedLeg.DepartureDate.Value, fetchedLeg.ArrivalDate.Value));
            Assert.Equal(utc.AddHours(8), OrmTripAccommodation.Get(stay.TripAccommodationGUID).StartDate);
            Assert.Equal(utc.AddHours(14), OrmTripActivity.Get(dinner.TripActivityGUID).StartDate);
            TripVehicle fetchedRental = OrmTripVehicle.Get(rental.TripVehicleGUID);
            Assert.Equal((utc.AddDays(3).AddHours(2), utc.AddDays(4).AddHours(1)), (fetchedRental.PickupDate, fetchedRental.DropOffDate));
            Assert.Equal("Paris", OrmLocation.Get(hotel).City);

            TripVehicleProcessor.DeleteTripVehicle(fetchedRental);
            TripProcessor.FetchTripsAsync(TripProcessor.STATUS_NOT_STARTED);

            Assert.Null(OrmTripVehicle.Get(rental.TripVehicleGUID));
            Assert.NotNull(OrmTripLeg.Get(leg.TripLegGUID));
        }

        [Fact]
        public void HomeListShowsPendingDepartureAndCheckInUntilConfirmedAndCheckedIn()
        {
            TravellerProcessor.FetchTravellerSettingsAsync();
            DateTime now = DateTime.UtcNow;
            Trip trip = new Trip { TripName = "Paris" };
            TripLeg leg = new TripLeg { TripGUID = trip.TripGUID, TravelTypeID = 1, DepartureLocationID = Find("Heathrow", "Airport"), ArrivalLocationID = Find("Charles de Gaulle", "Airport"),
                DepartureDateUTC = now.AddHours(2), DepartureDate = now.AddHours(2), ArrivalDateUTC = now.AddHours(3), ArrivalDate = now.AddHours(3) };
            // A stay that began an hour ago and is not checked in yet.
            TripAccommodation stay = new TripAccommodation { TripGUID = trip.TripGUID, LocationID = Find("Rive Gauche", "Hotel"),
                StartDateUTC = now.AddHours(-1), StartDate = now.AddHours(-1), EndDateUTC = now.AddDays(2), EndDate = now.AddDays(2) };
            OrmTrip.Save(trip);
            OrmTripLeg.Save(leg);
            OrmTripAccommodation.Save(stay);
            UploadPending();

            List<object> events = SegmentProcessor.GetNextEvents();

            SegmentPart departure = (SegmentPart)events[0], checkIn = (SegmentPart)events[1];
            Assert.Equal((leg.TripLegGUID, "Start"), (((TripLeg)departure.TripSegement).TripLegGUID, departure.SegmentType));
            Assert.Equal((stay.TripAccommodationGUID, "Start"), (((TripAccommodation)checkIn.TripSegement).TripAccommodationGUID, checkIn.SegmentType));
            Assert.Equal(stay.StartDateUTC, checkIn.EventDateTimeUTC);

            TripLegProcessor.ProcessAction((TripLeg)departure.TripSegement, "Confirm");
            TripAccommodationProcessor.ProcessAction((TripAccommodation)checkIn.TripSegement, "CheckIn");
            TripLegProcessor.FetchTripLegsAsync(trip);
            TripAccommodationProcessor.FetchTripAccommodationsAsync(trip);

            Assert.Equal(TripLeg.TRIPLEG_CONFIRMEDSTATUS_CONFIRMED, OrmTripLeg.Get(leg.TripLegGUID).ConfirmedStatus);
            Assert.Equal(1, OrmTripAccommodation.Get(stay.TripAccommodationGUID).CheckedIn);
            Assert.DoesNotContain(SegmentProcessor.GetNextEvents(), e => ((SegmentPart)e).TripSegement is TripAccommodation && ((SegmentPart)e).SegmentType == "Start");
        }

        [Fact]
        public void FetchKeepsPartsNotYetUploadedAndWidensTheTripInLocalTime()
        {
            // Paris is on UTC+2 in July.
            DateTime utc = new DateTime(2027, 7, 10, 12, 0, 0);
            int hotel = Find("Rive Gauche", "Hotel");
            Trip trip = new Trip { TripName = "Paris" };
            OrmTrip.Save(trip);
            OrmTripActivity.Save(new TripActivity { TripGUID = trip.TripGUID, LocationID = hotel, StartDateUTC = utc, EndDateUTC = utc.AddHours(2) });
            UploadPending();
            TripActivity lunch = new TripActivity { TripGUID = trip.TripGUID, LocationID = hotel, StartDateUTC = utc.AddDays(1), EndDateUTC = utc.AddDays(1) };
            TripAccommodation stay = new TripAccommodation { TripGUID = trip.TripGUID, LocationID = hotel, StartDateUTC = utc, EndDateUTC = utc.AddDays(2) };
            OrmTripActivity.Save(lunch);
            OrmTripAccommodation.Save(stay);

            TripActivityProcessor.FetchTripActivityAsync(trip);
            TripAccommodationProcessor.FetchTripAccommodationsAsync(trip);

            Assert.NotNull(OrmTripActivity.Get(lunch.TripActivityGUID));
            Assert.NotNull(OrmTripAccommodation.Get(stay.TripAccommodationGUID));
            Assert.Equal(utc.AddHours(2), OrmTrip.Get(trip.TripGUID).StartDate);
        }

        [Fact]
        public void AStaleTicketIsRenewedForCheckInAndDeletes()
        {
            const string stale = "0123456789abcdef0123456789abcdef";
            int hotel = Find("Rive Gauche", "Hotel");
            Trip trip = new Trip { TripName = "Paris" };
            TripAccommodation stay = new TripAccommodation { TripGUID = trip.TripGUID, LocationID = hotel, StartDateUTC = DateTime.UtcNow, EndDateUTC = DateTime.UtcNow.AddDays(2) };
            TripActivity dinner = new TripActivity { TripGUID = trip.TripGUID, LocationID = hotel, StartDateUTC = DateTime.UtcNow, EndDateUTC = DateTime.UtcNow.AddHours(2) };
            OrmTrip.Save(trip);
            OrmTripAccommodation.Save(stay);
            OrmTripActivity.Save(dinner);
            UploadPending();

            Holder.Preferences.Edit().PutString("token", stale).Commit();
            TripAccommodationProcessor.ProcessAction(stay, "CheckIn");
            Holder.Preferences.Edit().PutString("token", stale).Commit();
            TripActivityProcessor.DeleteTripActivity(dinner);
            Holder.Preferences.Edit().PutString("token", stale).Commit();
            TripAccommodationProcessor.DeleteTripAccommodation(stay);

            Assert.Equal(1, stay.CheckedIn);
            Assert.Null(OrmTripActivity.Get(dinner.TripActivityGUID));
            Assert.Null(OrmTripAccommodation.Get(stay.TripAccommodationGUID));
        }

        [Fact]
        public void AnActionTheServiceRefusesIsNotRecorded()
        {
            Trip trip = new Trip { TripName = "Paris" };
            TripLeg leg = new TripLeg { TripGUID = trip.TripGUID, TravelTypeID = 1, DepartureLocationID = Find("Heathrow", "Airport"), ArrivalLocationID = Find("Charles de Gaulle", "Airport"),
                DepartureDateUTC = DateTime.UtcNow, ArrivalDateUTC = DateTime.UtcNow.AddHours(1) };
            TripAccommodation stay = new TripAccommodation { TripGUID = trip.TripGUID, LocationID = Find("Rive Gauche", "Hotel"), StartDateUTC = DateTime.UtcNow, EndDateUTC = DateTime.UtcNow.AddDays(2) };
            OrmTrip.Save(trip);
            OrmTripLeg.Save(leg);
            OrmTripAccommodation.Save(stay);
            UploadPending();

            // The service takes Confirm, Arrive and Deviate for legs and CheckIn and CheckOut for stays.
            Assert.ThrowsAny<Exception>(() => TripLegProcessor.ProcessAction(leg, "CheckIn"));
            Assert.ThrowsAny<Exception>(() => TripAccommodationProcessor.ProcessAction(stay, "Confirm"));
        }

        [Fact]
        public void CountryGuideStoresTheProfileAndTheCountrysAlerts()
        {
            Country france = new Country { ISOCode2 = "FR", ISOCode3 = "FRA", Name = "France" };

            CountryProfileProcessor.FetchCountryProfilesAsync(france);
            AlertProcessor.FetchCountryAlertsAsync(france);

            Assert.Equal("Paris.", OrmCountryProfileData.GetAll(OrmCountryProfile.Get("FRA"))["Capital"].Value);
            Assert.Contains(OrmAlert.GetByCountry(france), a => a.AlertID == 9001);
        }

        [Fact]
        public void RecentCountryAlertsAreFetchedSinceTheLastSync()
        {
            Country france = new Country { ISOCode2 = "FR", ISOCode3 = "FRA", Name = "France" };
            Holder.Preferences.Edit().PutString("LastAlertSync", DateTime.UtcNow.AddDays(-25).ToString("yyyy-MM-ddTHH:mm:ss")).Commit();

            AlertProcessor.FetchRecentCountryAlertsAsync(france);

            // Issued twenty days ago, after the last sync.
            Assert.NotNull(OrmAlert.Get(9005));
        }

        [Fact]
        public void LocalTimeRoundTripsAcrossTheSpringForward()
        {
            // Paris goes from UTC+1 to UTC+2 at 01:00 UTC on 28 March 2027.
            DateTime before = new DateTime(2027, 3, 28, 0, 30, 0), after = new DateTime(2027, 3, 28, 1, 30, 0);

            DateTime localBefore = TimeZoneProcessor.UTCToLocalWindows(before, "Romance Standard Time");
            DateTime localAfter = TimeZoneProcessor.UTCToLocalWindows(after, "Romance Standard Time");

            Assert.Equal((1, 3), (localBefore.Hour, localAfter.Hour));
            Assert.Equal(before, TimeZoneProcessor.LocalWindowsToUTC(localBefore, "Romance Standard Time"));
            Assert.Equal(after, TimeZoneProcessor.LocalWindowsToUTC(localAfter, "Romance Standard Time"));
        }
    }
}

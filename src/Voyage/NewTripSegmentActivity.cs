/*
 * Lets the user pick which kind of segment to add to a trip and hands off to the matching editor
 * screen. OnCreate loads the trip from the "GUID" extra and wires six image buttons. Each handler
 * passes the trip's GUID as "TripGUID", starts its screen and finishes this one, so leaving the
 * editor skips this chooser. Rail and Other open the same screen; only Rail also passes a travel
 * type name.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Widget;
using com.welvelor.data;
using Com.WelveLor;

namespace Voyage
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class NewTripSegmentActivity : AppCompatActivity
    {
        protected Trip trip;

        protected ImageButton buttonActivity;
        protected ImageButton buttonCarRental;
        protected ImageButton buttonFlight;
        protected ImageButton buttonHotel;
        protected ImageButton buttonRail;
        protected ImageButton buttonOther;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = "Wayfarer Tours - New Trip Segment";
            DataHolder dataHolder = DataHolder.getInstance();
            SetContentView(Resource.Layout.new_trip_segment);
            // The trip screen sends the GUID under "GUID". The handlers below forward it under
            // "TripGUID", the key the editor screens receive.
            string tripGUID = Intent.GetStringExtra("GUID");
            trip = OrmTrip.Get(tripGUID);
            buttonActivity = FindViewById<ImageButton>(Resource.Id.buttonNewActivity);
            buttonActivity.Click += ButtonActivity_OnClick;
            buttonCarRental = FindViewById<ImageButton>(Resource.Id.buttonNewCarRental);
            buttonCarRental.Click += ButtonCarRental_OnClick;
            buttonFlight = FindViewById<ImageButton>(Resource.Id.buttonNewFlight);
            buttonFlight.Click += ButtonFlight_OnClick;
            buttonHotel = FindViewById<ImageButton>(Resource.Id.buttonNewHotel);
            buttonHotel.Click += ButtonHotel_OnClick;
            buttonRail = FindViewById<ImageButton>(Resource.Id.buttonNewRail);
            buttonRail.Click += ButtonRail_OnClick;
            buttonOther = FindViewById<ImageButton>(Resource.Id.buttonNewOther);
            buttonOther.Click += ButtonOther_OnClick;
        }

        void ButtonActivity_OnClick(object sender, EventArgs eventArgs)
        {
            Intent intent = new Intent(this, typeof(ActivityTripActivity));
            intent.PutExtra("TripGUID", trip.TripGUID);
            StartActivity(intent);
            this.Finish();
        }

        void ButtonCarRental_OnClick(object sender, EventArgs eventArgs)
        {
            Intent intent = new Intent(this, typeof(ActivityTripCarRental));
            intent.PutExtra("TripGUID", trip.TripGUID);
            StartActivity(intent);
            this.Finish();
        }

        void ButtonFlight_OnClick(object sender, EventArgs eventArgs)
        {
            // New flights open ActivityFlight, a different screen from ActivityTripFlight, which
            // ActivityTrip uses for existing flight legs.
            Intent intent = new Intent(this, typeof(ActivityFlight));
            intent.PutExtra("TripGUID", trip.TripGUID);
            StartActivity(intent);
            this.Finish();
        }

        void ButtonHotel_OnClick(object sender, EventArgs eventArgs)
        {
            Intent intent = new Intent(this, typeof(ActivityTripHotel));
            intent.PutExtra("TripGUID", trip.TripGUID);
            StartActivity(intent);
            this.Finish();
        }

        void ButtonRail_OnClick(object sender, EventArgs eventArgs)
        {
            // The Train travel type is looked up by name, and its name, not its ID, is sent as the
            // "TravelType" extra.
            TravelType travelType = OrmTravelType.Get("Train");
            Intent intent = new Intent(this, typeof(ActivityTripSegment));
            intent.PutExtra("TripGUID", trip.TripGUID);
            intent.PutExtra("TravelType", travelType.TravelTypeName);
            StartActivity(intent);
            this.Finish();
        }

        void ButtonOther_OnClick(object sender, EventArgs eventArgs)
        {
            // Opens the same screen as Rail but without a "TravelType" extra.
            Intent intent = new Intent(this, typeof(ActivityTripSegment));
            intent.PutExtra("TripGUID", trip.TripGUID);
            StartActivity(intent);
            this.Finish();
        }
    }
}

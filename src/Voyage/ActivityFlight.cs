/*
 * Collects a flight date, an airline and a flight number for a trip, then looks up matching
 * flights and routes to the next screen based on how many it finds. The trip comes from the
 * TripGUID extra. The date comes from a DatePickerFragment, and the airline comes from
 * ActivityAirline, which is started for a result and read back in OnActivityResult. Lookup_OnClick
 * tries stored flight info by IATA code, then by ICAO code, then a fetch, and opens a
 * single-flight or multi-flight screen with the trip's GUID. An airline must be picked before
 * lookup, since its codes feed every query.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Widget;
using Android.OS;
using Android.Support.V7.App;
using AlertDialog = Android.Support.V7.App.AlertDialog;

using Com.Welvelor.UI;
using com.welvelor.data;
using com.welvelor.voyage;
using Com.WelveLor;

namespace Voyage
{
    [Activity(Label = "Voyage - Flight", Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ActivityFlight : AppCompatActivity
    {
        protected DataHolder dataHolder; 
        protected Trip trip;
        protected List<Airline> airlineList;
        /// <summary>
        /// Holds only the picked calendar day; until a date is picked it keeps DateTime's default
        /// value.
        /// </summary>
        protected DateTime flightDate;
        /// <summary>
        /// Set only from the airline picker's result; it stays null until a pick succeeds.
        /// </summary>
        protected Airline airline;

        protected TextView textEditFlightDate;
        protected TextView textEditFlightAirline;
        protected EditText textEditFlightNumber;
        protected Button buttonLookup;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Title = "PELRAVEL Travel - Flight";
            dataHolder = DataHolder.getInstance();

            SetContentView(Resource.Layout.android_activity_flight);
            string tripGUID = Intent.GetStringExtra("TripGUID");
            trip = OrmTrip.Get(tripGUID);
            airlineList = dataHolder.AirlineList;

            textEditFlightDate = FindViewById<TextView>(Resource.Id.textEditFlightDate);
            textEditFlightDate.Click += DateSelect_OnClick;
            textEditFlightDate.FocusChange += DateSelect_Focus;
            textEditFlightAirline = FindViewById<TextView>(Resource.Id.textEditFlightAirline);
            textEditFlightAirline.Click += AirlineSelect_OnClick;
            textEditFlightAirline.FocusChange += AirlineSelect_Focus;
            textEditFlightNumber = FindViewById<EditText>(Resource.Id.textEditFlightNumber);
            buttonLookup = FindViewById<Button>(Resource.Id.buttonLookup);
            buttonLookup.Click += Lookup_OnClick;

            PopulateData();
        }

        private void DateSelect_OnClick(object sender, EventArgs eventArgs)
        {
            // The callback rebuilds the date from year, month and day, dropping any time part, and
            // shows it as a long date string, which is also the text later passed to the
            // multi-flight screen.
            DatePickerFragment frag = DatePickerFragment.NewInstance(delegate (DateTime date)
            {
                flightDate = new DateTime(date.Year, date.Month, date.Day);
                textEditFlightDate.Text = date.ToLongDateString();
            });
            frag.Show(FragmentManager, DatePickerFragment.TAG);
        }
        /// <summary>
        /// FocusChange is raised both when the field gains focus and when it loses it; checking
        /// HasFocus keeps leaving the field from reopening the date picker.
        /// </summary>
        private void DateSelect_Focus(object sender, EventArgs eventArgs)
        {
            if (textEditFlightDate.HasFocus)
            {
                DateSelect_OnClick(sender, eventArgs);
            }
        }

        private void AirlineSelect_OnClick(object sender, EventArgs eventArgs)
        {
            // Request code 0 is the only one this screen uses, and OnActivityResult does not check
            // it.
            StartActivityForResult(new Intent(Application.Context, typeof(ActivityAirline)), 0);
        }
        /// <summary>
        /// Opens the picker only when the field gains focus, as the date field does.
        /// </summary>
        private void AirlineSelect_Focus(object sender, EventArgs eventArgs)
        {
            if (textEditFlightAirline.HasFocus)
            {
                AirlineSelect_OnClick(sender, eventArgs);
            }
        }

        private void PopulateData()
        {
            PopulateDataAirline();
        }
        private void PopulateDataAirline()
        {
            List<String> items = new List<String>();
            foreach (Airline airline in airlineList)
            {
                items.Add(airline.IATACode + " - " + airline.Name);
            }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Result.Ok)
            {
                // Reads the "Airline" extra from the picker's result and looks it up through
                // OrmAirline.Get; a cancelled pick or an unmatched value leaves the current
                // airline unchanged.
                string airlineCode = data.GetStringExtra("Airline");
                Airline malaysiaAirline = OrmAirline.Get(airlineCode);
                if(malaysiaAirline != null)
                {
                    airline = malaysiaAirline;
                    // Shown as the IATA code in parentheses followed directly by the name, e.g.
                    // code AB and name Example Air give "(AB)Example Air".
                    textEditFlightAirline.Text = "(" + airline.IATACode + ")" + airline.Name;
                }
            }
        }
        protected void Lookup_OnClick(object sender, EventArgs eventArgs)
        {
            List<FlightInfo> flightInfoList = null;
            string flightNumber;
            try
            {
                flightNumber = textEditFlightNumber.Text;
                // Stored flight info is tried first with the IATA code. The ICAO code is tried
                // only when that returns nothing, and a fetch with both codes happens only when
                // both stored lookups are empty.
                flightInfoList = OrmFlightInfo.Get(flightDate.Date, flightNumber, airline.IATACode);
                if(flightInfoList.Count == 0)
                {
                    flightInfoList = OrmFlightInfo.Get(flightDate.Date, flightNumber, airline.ICAOCode);
                }
                if(flightInfoList.Count == 0)
                {
                    flightInfoList = FlightInfoProcessor.FetchFlightInfoAsync(flightDate.Date, flightNumber, airline.IATACode, airline.ICAOCode);
                }
            }
            catch(Exception)
            {
                // Any exception from reading the fields or from the three lookups ends here: an
                // error dialog is shown and the screen stays open.
                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                builder.SetTitle("Flight Info Error");
                builder.SetMessage("Could not fetch flight information. Make sure you have an internet connection");
                builder.SetPositiveButton("OK", (senderAlert, args) =>
                {
                    // User pressed OK
                });
                builder.Show();
                return;
            }

            // A null or empty result from the final lookup shows the no-flight dialog and keeps
            // the screen open for another try.
            if(flightInfoList == null || flightInfoList.Count == 0)
            {
                AlertDialog.Builder builder = new AlertDialog.Builder(this);
                builder.SetTitle("No Flight");
                builder.SetMessage("There are no flights with the date and flight details you entered.");
                builder.SetPositiveButton("OK", (senderAlert, args) =>
                {
                    // User pressed OK
                });
                builder.Show();
                return;
            }
            else if (flightInfoList.Count == 1)
            {
                // Exactly one match opens the single-flight screen by that flight's ID and closes
                // this one.
                Intent intent = new Intent(this, typeof(ActivityFlightSegment));
                intent.PutExtra("TripGUID", trip.TripGUID);
                intent.PutExtra("FlightInfoID", flightInfoList[0].FlightInfoID);
                StartActivity(intent);
                Finish();
            }
            else
            {
                // Several matches send the search inputs instead, so the next screen can list
                // them; the date goes as the displayed long-date text, not as a DateTime.
                Intent intent = new Intent(this, typeof(ActivityFlightSegments));
                intent.PutExtra("TripGUID", trip.TripGUID);
                intent.PutExtra("FlightNumber", textEditFlightNumber.Text);
                intent.PutExtra("AirlineCode", airline.IATACode);
                intent.PutExtra("Date", textEditFlightDate.Text);
                StartActivity(intent);
                Finish();
            }
        }
    }
}

/*
 * Shows and edits one hotel stay of a trip. OnCreate loads the trip and, when the intent carries a
 * stay GUID, that stay too, then fills the address, date and tracking views from it. Tapping or
 * focusing an address field opens a location lookup, and OnActivityResult puts the chosen location
 * on screen. The date fields open a time picker and a date picker, and each one rewrites its own
 * half of the held check-in or check-out DateTime. The save menu item writes the held location and
 * dates into the stay, creating one if none was loaded; the cancel item asks for confirmation and
 * deletes the stay, and check-in and check-out run a tracking action off the UI thread.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Locations;
using Android.Net;
using Android.Support.V4.View;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;

using Newtonsoft.Json;
using Xamarin.Essentials;
using SQLite;

namespace Voyage
{
    [Activity(Theme = "@style/AppTheme", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
	public class ActivityTripHotel : AppCompatActivity
	{
		/// <summary>
		/// Held check-in time as local wall-clock time at the hotel. SaveTripHotel converts it to
		/// UTC with the location's time zone. A new stay starts at the current UTC instant;
		/// DisplayTripAccommodation replaces that with the stored start date.
		/// </summary>
		protected DateTime accommodationCheckInDate = DateTime.UtcNow;
		protected DateTime accommodationCheckOutDate = DateTime.UtcNow;

		/// <summary>
		/// Shared instance that supplies the traveller settings, which decide whether the tracking
		/// buttons show, and the stored preferences.
		/// </summary>
		protected Com.WelveLor.DataHolder dataHolder;
		
		protected string TripGUID;
		/// <summary>
		/// Null when the screen was opened to add a new stay. In that case tripAccommodation stays
		/// null until SaveTripHotel creates it.
		/// </summary>
		protected string TripAccommodationGUID;

		protected com.welvelor.data.Trip trip;
		protected com.welvelor.data.TripAccommodation tripAccommodation;

		/// <summary>
		/// Location currently chosen for the stay, taken from the stored stay or from the lookup
		/// result. Saving and the map button both refuse to act while it is null.
		/// </summary>
		protected com.welvelor.data.Location accommodationLocation;
		protected com.welvelor.data.LocationAddress acommodationAddress;

        protected TextView TextViewHotelLocationPlace;
        protected TextView TextViewHotelLocationStreet1;
        protected TextView TextViewHotelLocationStreet2;
        protected TextView TextViewHotelLocationCity;
        protected TextView TextViewHotelLocationState;
        protected TextView TextViewHotelLocationCountry;

        protected ImageButton ImageButtonMap;

		protected TextView TextViewActions;

		protected TextView TextViewAccommodationCheckInDate;
		protected TextView TextViewAccommodationCheckOutDate;

		protected Button ButtonTripHotelCheckIn;
		protected Button ButtonTripHotelCheckOut;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			Title = "PELRAVEL Travel - Hotel";

			dataHolder = Com.WelveLor.DataHolder.getInstance();

			SetContentView(Resource.Layout.TripHotel);

            // The loaded trip is needed later: its IDs are copied into the stay on save, and its
            // dates are recalculated after a save or a delete.
            TripGUID = Intent.GetStringExtra("TripGUID");

			trip = com.welvelor.data.OrmTrip.Get(TripGUID);

            TripAccommodationGUID = Intent.GetStringExtra("TripAccommodationGUID");
            // Without this extra the screen starts blank, so the user can add a new stay.
            if (TripAccommodationGUID != null) {
				tripAccommodation = com.welvelor.data.OrmTripAccommodation.Get(TripAccommodationGUID);
            }

			// Get Map icon
			ImageButtonMap = FindViewById<ImageButton>(Resource.Id.imageButtonMap);
			ImageButtonMap.Click += ImageButtonMap_OnClick;

            TextViewHotelLocationPlace = FindViewById<TextView>(Resource.Id.textViewHotelLocationPlace);
            // All six address fields share these two handlers, so tapping any of them, or moving
            // focus into it, opens the same location lookup.
            TextViewHotelLocationPlace.Click += TextViewActivityLocation_OnClick;
			TextViewHotelLocationPlace.FocusChange += TextViewActivityLocation_Focus;

            TextViewHotelLocationStreet1 = FindViewById<TextView>(Resource.Id.textViewHotelLocationStreet1);
            TextViewHotelLocationStreet1.Click += TextViewActivityLocation_OnClick;
            TextViewHotelLocationStreet1.FocusChange += TextViewActivityLocation_Focus;

            TextViewHotelLocationStreet2 = FindViewById<TextView>(Resource.Id.textViewHotelLocationStreet2);
            TextViewHotelLocationStreet2.Click += TextViewActivityLocation_OnClick;
            TextViewHotelLocationStreet2.FocusChange += TextViewActivityLocation_Focus;

            TextViewHotelLocationCity = FindViewById<TextView>(Resource.Id.textViewHotelLocationCity);
            TextViewHotelLocationCity.Click += TextViewActivityLocation_OnClick;
			TextViewHotelLocationCity.FocusChange += TextViewActivityLocation_Focus;

            TextViewHotelLocationState = FindViewById<TextView>(Resource.Id.textViewHotelLocationState);
            TextViewHotelLocationState.Click += TextViewActivityLocation_OnClick;
			TextViewHotelLocationState.FocusChange += TextViewActivityLocation_Focus;
			
            TextViewHotelLocationCountry = FindViewById<TextView>(Resource.Id.textViewHotelLocationCountry);
            TextViewHotelLocationCountry.Click += TextViewActivityLocation_OnClick;
            TextViewHotelLocationCountry.FocusChange += TextViewActivityLocation_Focus;

			TextViewAccommodationCheckInDate = FindViewById<TextView>(Resource.Id.textViewAccommodationCheckInDate);
			// Both date fields open their picker pair on a click or when they gain focus.
			TextViewAccommodationCheckInDate.Click += TextViewAccommodationCheckInDate_OnClick;
			TextViewAccommodationCheckInDate.FocusChange += TextViewAccommodationCheckInDate_Focus;

			TextViewAccommodationCheckOutDate = FindViewById<TextView>(Resource.Id.textViewAccommodationCheckOutDate);
			TextViewAccommodationCheckOutDate.Click += TextViewAccommodationCheckOutDate_OnClick;
			TextViewAccommodationCheckOutDate.FocusChange += TextViewAccommodationCheckOutDate_Focus;

			TextViewActions = FindViewById<TextView>(Resource.Id.textViewTripActions);

            ButtonTripHotelCheckIn = FindViewById<Button>(Resource.Id.buttonTripHotelCheckIn);
            ButtonTripHotelCheckIn.Click += ButtonTripHotelCheckIn_OnClick;

            ButtonTripHotelCheckOut = FindViewById<Button>(Resource.Id.buttonTripHotelCheckOut);
            ButtonTripHotelCheckOut.Click += ButtonTripHotelCheckOut_OnClick;

            // The views are filled only after every one of them has been looked up, because
            // DisplayTripAccommodation writes into all of them.
            if (tripAccommodation != null)
            {
                DisplayTripAccommodation();
            }
        }

		private void DisplayTripAccommodation()
		{
			// Loads the stay's location and its addresses. Only the first address supplies the two
			// street lines; when the list is empty, the street fields keep their current text.
			accommodationLocation = com.welvelor.data.OrmLocation.Get(tripAccommodation.LocationID);
			List<com.welvelor.data.LocationAddress> addresses = com.welvelor.data.OrmLocationAddress.GetByLocation(accommodationLocation.LocationID);

			TextViewHotelLocationPlace.Text = accommodationLocation.Place;
			TextViewHotelLocationCity.Text = accommodationLocation.City;
			TextViewHotelLocationState.Text = accommodationLocation.State;
			TextViewHotelLocationCountry.Text = accommodationLocation.Country;

			if (addresses != null && addresses.Count > 0)
			{
				com.welvelor.data.LocationAddress address = addresses[0];

				TextViewHotelLocationStreet1.Text = address.StreetAddress1;
				TextViewHotelLocationStreet2.Text = address.StreetAddress2;
			}

			accommodationCheckInDate = tripAccommodation.StartDate;
			// Shown as the current culture's long-date pattern followed by its short-time pattern,
			// the same format the pickers use when they change the value.
			TextViewAccommodationCheckInDate.Text = accommodationCheckInDate.ToString("D") + " " + accommodationCheckInDate.ToString("t");

			accommodationCheckOutDate = tripAccommodation.EndDate;
			TextViewAccommodationCheckOutDate.Text = accommodationCheckOutDate.ToString("D") + " " + accommodationCheckOutDate.ToString("t");

			// Tracking controls appear only when traveller settings exist and the tracking type is
			// exactly "Active". Each button stays hidden once its flag is 1, so a stay that is
			// already checked in offers only Check Out.
			if (dataHolder.TravellerSettings != null && dataHolder.TravellerSettings.TravelTrackingType == "Active")
			{
				TextViewActions.Visibility = ViewStates.Visible;
				if (tripAccommodation.CheckedIn == 1)
				{
					ButtonTripHotelCheckIn.Visibility = ViewStates.Invisible;
				} else {
					ButtonTripHotelCheckIn.Text = "Check In";
					ButtonTripHotelCheckIn.Visibility = ViewStates.Visible;
				}
				if (tripAccommodation.CheckedOut == 1)
				{
					ButtonTripHotelCheckOut.Visibility = ViewStates.Invisible;
				} else
				{
					ButtonTripHotelCheckOut.Text = "Check Out";
					ButtonTripHotelCheckOut.Visibility = ViewStates.Visible;
				}
			} else
			{
				// Missing settings, or any other tracking type, hide the actions label and both
				// buttons.
				TextViewActions.Visibility = ViewStates.Invisible;
				ButtonTripHotelCheckIn.Visibility = ViewStates.Invisible;
				ButtonTripHotelCheckOut.Visibility = ViewStates.Invisible;
			}
        }

		#region Map Application Events

		private void ImageButtonMap_OnClick(object sender, EventArgs eventArgs)
		{
			// The geo URI needs both coordinates, so a missing location, or an empty latitude or
			// longitude, ends here with a toast.
			if (accommodationLocation == null || accommodationLocation.Latitude == "" || accommodationLocation.Longitude == "")
			{
				RunOnUiThread(() => {
					Toast.MakeText(this, "Activity location or coordinates are missing. Make sure you have a valid location.", ToastLength.Long).Show();
				});
				return;
			}

			try
			{
				// Builds a geo URI that centres on the coordinates and also queries them, with the
				// place name in parentheses as the pin label. For example, latitude 48.85 and
				// longitude 2.35 at "Hotel A" give geo:48.85,2.35?q=48.85,2.35(Hotel A).
				Android.Net.Uri geoUri = Android.Net.Uri.Parse("geo:" + accommodationLocation.Latitude + "," + accommodationLocation.Longitude + 
															   "?q=" + accommodationLocation.Latitude + "," + accommodationLocation.Longitude + "(" + accommodationLocation.Place + ")");
				Intent mapIntent = new Intent(Intent.ActionView, geoUri);
				// StartActivity throws when no installed app handles the view intent, and the
				// catch turns that into a toast.
				StartActivity(mapIntent);


			} catch (Exception ex)
			{
				RunOnUiThread(() => {
					Toast.MakeText(this, "Cannot open the hotel location.", ToastLength.Long).Show();
					return;
				});
			}
		}

		#endregion

		#region Location Select Events

		private void TextViewActivityLocation_OnClick(object sender, EventArgs eventArgs)
		{
			// OnActivityResult applies a result only when its Direction extra is "Start", matching
			// what is sent here. It never checks request code 0, so the result extras alone decide
			// what is applied.
			Intent intent = new Intent(Android.App.Application.Context, typeof(ActivityLocationsLookup));
			intent.PutExtra("Direction", "Start");
			intent.PutExtra("LocationType", "Hotel");
			StartActivityForResult(intent, 0);
		}

		private void TextViewActivityLocation_Focus(object sender, EventArgs eventArgs)
		{
			// Only gaining focus opens the lookup. Losing focus also raises FocusChange, and that
			// case is ignored.
			if (((TextView)sender).HasFocus)
			{
				TextViewActivityLocation_OnClick(sender, eventArgs);
			}
        }

		#endregion

		#region DateTime Events

		private void TextViewAccommodationCheckInDate_OnClick(object sender, EventArgs eventArgs)
		{
			// Both pickers are shown at once. Each callback rebuilds the held value from its own
			// half plus the other half already held, with seconds set to zero, so the two answers
			// can arrive in either order.
			com.welvelor.TimePickerFragment timePickerFragment = com.welvelor.TimePickerFragment.NewInstance(delegate (DateTime time)
			{
				// Keeps the held day and takes only the hour and minute from the picker. A 14:05
				// pick over a held day D at 09:30:20 gives day D at 14:05:00.
				accommodationCheckInDate = new DateTime(accommodationCheckInDate.Year, accommodationCheckInDate.Month, accommodationCheckInDate.Day, time.Hour, time.Minute, 0);
				TextViewAccommodationCheckInDate.Text = accommodationCheckInDate.ToString("D") + " " + accommodationCheckInDate.ToString("t");
			});
			timePickerFragment.Show(FragmentManager, com.welvelor.TimePickerFragment.TAG);

			Com.Welvelor.UI.DatePickerFragment datePickerFragment = Com.Welvelor.UI.DatePickerFragment.NewInstance(delegate (DateTime date)
			{
				// Keeps the held hour and minute and takes only the year, month and day from the
				// picker.
				accommodationCheckInDate = new DateTime(date.Year, date.Month, date.Day, accommodationCheckInDate.Hour, accommodationCheckInDate.Minute, 0);
				TextViewAccommodationCheckInDate.Text = accommodationCheckInDate.ToString("D") + " " + accommodationCheckInDate.ToString("t");
			});
			datePickerFragment.Show(FragmentManager, Com.Welvelor.UI.DatePickerFragment.TAG);
		}

		private void TextViewAccommodationCheckInDate_Focus(object sender, EventArgs eventArgs)
		{
			// Tests the field's own focus rather than the sender, which is the same view here.
			if (TextViewAccommodationCheckInDate.HasFocus)
			{
				TextViewAccommodationCheckInDate_OnClick(sender, eventArgs);
			}
		}


		private void TextViewAccommodationCheckOutDate_OnClick(object sender, EventArgs eventArgs)
		{
			// Works the same way as the check-in handler, but for the held check-out value.
			com.welvelor.TimePickerFragment timePickerFragment = com.welvelor.TimePickerFragment.NewInstance(delegate (DateTime time)
			{
				accommodationCheckOutDate = new DateTime(accommodationCheckOutDate.Year, accommodationCheckOutDate.Month, accommodationCheckOutDate.Day, time.Hour, time.Minute, 0);
				TextViewAccommodationCheckOutDate.Text = accommodationCheckOutDate.ToString("D") + " " + accommodationCheckOutDate.ToString("t");
			});
			timePickerFragment.Show(FragmentManager, com.welvelor.TimePickerFragment.TAG);

			Com.Welvelor.UI.DatePickerFragment datePickerFragment = Com.Welvelor.UI.DatePickerFragment.NewInstance(delegate (DateTime date)
			{
				accommodationCheckOutDate = new DateTime(date.Year, date.Month, date.Day, accommodationCheckOutDate.Hour, accommodationCheckOutDate.Minute, 0);
				TextViewAccommodationCheckOutDate.Text = accommodationCheckOutDate.ToString("D") + " " + accommodationCheckOutDate.ToString("t");
			});
			datePickerFragment.Show(FragmentManager, Com.Welvelor.UI.DatePickerFragment.TAG);
		}

		private void TextViewAccommodationCheckOutDate_Focus(object sender, EventArgs eventArgs)
		{
			if (TextViewAccommodationCheckOutDate.HasFocus)
			{
				TextViewAccommodationCheckOutDate_OnClick(sender, eventArgs);
			}
		}

		#endregion

		#region Travel Tracking Events

		private void ButtonTripHotelCheckIn_OnClick(object sender, EventArgs eventArgs)
		{
			// The tracking action runs on a pool thread, so the UI thread does not wait for it.
			// Every view and toast update inside it goes back through RunOnUiThread.
			Task.Run(() => ProcessTripLegAction("CheckIn", "Check In confirmation"));
		}

		private void ButtonTripHotelCheckOut_OnClick(object sender, EventArgs eventArgs)
		{
			Task.Run(() => ProcessTripLegAction("CheckOut", "Check Out confirmation"));
        }

		/// <summary>
		/// Hides only the button whose action succeeded and leaves the other as it was. Any
		/// exception from the processor shows a failure toast and leaves both buttons visible.
		/// </summary>
		private async void ProcessTripLegAction(string action, string actionDescription)
		{
			try {
				com.welvelor.voyage.TripAccommodationProcessor.ProcessAction(tripAccommodation, action);

				RunOnUiThread(() => {
					if (action == "CheckIn")
					{
						ButtonTripHotelCheckIn.Visibility = ViewStates.Invisible;
					} else if (action == "CheckOut")
					{
						ButtonTripHotelCheckOut.Visibility = ViewStates.Invisible;
					}

					Toast.MakeText(this, actionDescription + " successful", ToastLength.Long).Show();
				});
			} catch (Exception ex)
			{
				RunOnUiThread(() => {
					Toast.MakeText(this, actionDescription + " failed. Please try again later.", ToastLength.Long).Show();
				});
			}
		}

        #endregion

        /// <summary>
        /// Only an Ok result that carries a LocationID and a "Start" direction changes the
        /// location; a cancelled lookup keeps the current one. Dates and tracking buttons are not
        /// touched, and nothing is saved until the save menu item is used.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

            if ((int)resultCode == (int)Result.Ok)
            {
				// -1 is the default when the extra is missing, and it counts as no selection.
				int locationID = data.GetIntExtra("LocationID", -1);
				string direction = data.GetStringExtra("Direction");

				if (direction != null && locationID != -1 && direction == "Start")
				{
					accommodationLocation = com.welvelor.data.OrmLocation.Get(locationID);
					List<com.welvelor.data.LocationAddress> addresses = com.welvelor.data.OrmLocationAddress.GetByLocation(accommodationLocation.LocationID);
                    TextViewHotelLocationPlace.Text = accommodationLocation.Place;
                    TextViewHotelLocationCity.Text = accommodationLocation.City;
                    TextViewHotelLocationState.Text = accommodationLocation.State;
                    TextViewHotelLocationCountry.Text = accommodationLocation.Country;

                    // The street lines are replaced only when the new location has an address.
                    // Otherwise the previous location's street text stays in the fields.
                    if (addresses.Count > 0)
                    {
                        com.welvelor.data.LocationAddress address = addresses[0];

                        TextViewHotelLocationStreet1.Text = address.StreetAddress1;
                        TextViewHotelLocationStreet2.Text = address.StreetAddress2;
                    }
                }
			}
		}

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            // Inflate the menu items for use in the action bar
            MenuInflater inflater = MenuInflater;
            inflater.Inflate(Resource.Menu.activity_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
			// The Intent carries no extras and only serves as the result data. Both cases still
			// reach the base call at the end.
			Intent intent = new Intent();
			Android.Support.V7.App.AlertDialog.Builder alert = null;
			String server;

            switch (item.ItemId)
            {
                // Save
                case Resource.Id.action_save:
                    {
                        // The hotel's time zone turns the stay's times into UTC, so without a
                        // location the screen stays open with a toast.
                        if (accommodationLocation == null)
                        {
                            Toast.MakeText(this, "Hotel location is missing. Please select a hotel", ToastLength.Short).Show();
                            break;
                        }
                        // The result is set before saving so the caller gets Ok once Finish runs.
                        SetResult(Android.App.Result.Ok, intent);

						SaveTripHotel();

                        Finish();
                    }
                    break;

                // Delete activity location
                case Resource.Id.action_cancel_travel:
                    {
						// Deletion happens only after Yes. Show returns at once, so this handler
						// finishes before the user answers.
						alert = null;
						server = dataHolder.Preferences.GetString("Server", null);

						alert = new Android.Support.V7.App.AlertDialog.Builder(this);
						alert.SetTitle("Delete Accommodation");
						alert.SetMessage("Are you sure you want to delete the accommodation?");
						alert.SetPositiveButton("Yes", (senderAlert, args) =>
						{
							try
							{
								// The screen closes only when deletion reports success. A false
								// result keeps it open under the alert that
								// DeleteTripAccommodation showed.
								bool succeeded = DeleteTripAccommodation();
								if (succeeded)
								{
									Finish();
								}
							}
							catch
							{
							}
						});
						alert.SetNegativeButton("No", (senderAlert, args) =>
						{

						});

						alert.Show();
					}
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

		/// <summary>
		/// Returns true when no stay is loaded, so confirming deletion of a stay that was never
		/// saved just closes the screen. Returns false after showing an alert when the device is
		/// offline or the delete throws.
		/// </summary>
		protected bool DeleteTripAccommodation()
		{
			bool isSuccessful = true;

			Android.Support.V7.App.AlertDialog.Builder alert = null;
			string server = dataHolder.Preferences.GetString("Server", null);

			if (tripAccommodation == null)
			{
				return isSuccessful;
			}

			try
			{
				// Connectivity.NetworkAccess must be exactly Internet. Constrained or local-only
				// access counts as offline, and nothing is deleted.
				NetworkAccess networkAccess = Connectivity.NetworkAccess;
				if (networkAccess != NetworkAccess.Internet)
				{
					alert = new Android.Support.V7.App.AlertDialog.Builder(this);
					alert.SetTitle("No Internet");
					alert.SetMessage("You need an Internet connection to delete the accommodation. Make sure you have an internet connection and try again");
					alert.SetPositiveButton("OK", (senderAlert, args) =>
					{

					});

					alert.Show();
					isSuccessful = false;
				}
				else
				{
					com.welvelor.voyage.TripAccommodationProcessor.DeleteTripAccommodation(tripAccommodation);
					// The trip's dates are recalculated after the stay is removed, in the same
					// order as after a save.
					trip.RecalculateDates();

					isSuccessful = true;
                }
			}
			catch (Exception ex)
			{
				alert = new Android.Support.V7.App.AlertDialog.Builder(this);
				alert.SetTitle("Delete Failed");
				alert.SetMessage("The accommodation could not be deleted. Please try again.");
				alert.SetPositiveButton("OK", (senderAlert, args) =>
				{
					
				});

				alert.Show();
				isSuccessful = false;
            }

			return isSuccessful;
		}

		/// <summary>
		/// Callers must first make sure accommodationLocation is set, because its TimeZone converts
		/// both local times. StartDate and EndDate keep the local values, and the UTC fields get
		/// the converted ones.
		/// </summary>
		private void SaveTripHotel()
		{
			if (tripAccommodation == null)
			{
				tripAccommodation = new com.welvelor.data.TripAccommodation();

			}

			DateTime startDateUTC = com.welvelor.TimeZoneProcessor.LocalWindowsToUTC(accommodationCheckInDate, accommodationLocation.TimeZone);
			DateTime endDateUTC = com.welvelor.TimeZoneProcessor.LocalWindowsToUTC(accommodationCheckOutDate, accommodationLocation.TimeZone);

			tripAccommodation.LocationID = accommodationLocation.LocationID;

			tripAccommodation.StartDate = accommodationCheckInDate;
			tripAccommodation.StartDateUTC = startDateUTC;
			tripAccommodation.EndDate = accommodationCheckOutDate;
			tripAccommodation.EndDateUTC = endDateUTC;
			// Every save, of a new or an edited stay, stamps LastModified in UTC and sets
			// SyncStatus back to "Pending".
			tripAccommodation.LastModified = DateTime.UtcNow;
			tripAccommodation.ModifiedBy = -1;
			tripAccommodation.SyncStatus = "Pending";

			// The trip IDs are copied on every save, so a newly created stay belongs to the trip
			// this screen was opened with.
			tripAccommodation.TripGUID = trip.TripGUID;
			tripAccommodation.TripID = trip.TripID;

			com.welvelor.data.OrmTripAccommodation.Save(tripAccommodation);
			// Runs only after the row is saved, the same order the delete path uses.
			trip.RecalculateDates();
		}
	}
}

/*
 * Shows a date picker dialog that opens on today and hands the chosen date to a callback supplied
 * to NewInstance.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Com.Welvelor.UI
{
	public class DatePickerFragment : DialogFragment,
									  DatePickerDialog.IOnDateSetListener
	{
		public static readonly string TAG = "X:" + typeof(DatePickerFragment).Name.ToUpper();
		Action<DateTime> _dateSelectedHandler = delegate { return; };

		public static DatePickerFragment NewInstance(Action<DateTime> onDateSelected)
		{
			DatePickerFragment frag = new DatePickerFragment();
			frag._dateSelectedHandler = onDateSelected;
			return frag;
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			DateTime currently = DateTime.Now;

			// Android's picker counts months from zero, so the current month is shifted down:
			// March, which is 3, opens as 2.
			DatePickerDialog dialog = new DatePickerDialog(Activity, AlertDialog.ThemeHoloLight, this, currently.Year, currently.Month - 1, currently.Day);
			return dialog;
		}


		public void OnDateSet(DatePicker view, int year, int monthOfYear, int dayOfMonth)
		{
			// The zero-based month is shifted back up: choosing December delivers monthOfYear 11,
			// which gives month 12.
			DateTime selectedDate = new DateTime(year, (monthOfYear + 1), dayOfMonth);
			_dateSelectedHandler(selectedDate);
		}
	}
}

/*
 * Shows a 24-hour time picker dialog that opens at the current time and hands the chosen hour and
 * minute, wrapped in a DateTime, to a callback supplied to NewInstance.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace com.welvelor
{
	public class TimePickerFragment : DialogFragment,
									  TimePickerDialog.IOnTimeSetListener
	{
		public static readonly string TAG = "X:" + typeof(TimePickerFragment).Name.ToUpper();
		/// <summary>
		/// A no-op default keeps OnTimeSet from failing when the fragment was created without
		/// NewInstance.
		/// </summary>
		Action<DateTime> _TimeSelectedHandler = delegate { return; };
		
		public static TimePickerFragment NewInstance(Action<DateTime> onTimeSelected)
		{
			TimePickerFragment frag = new TimePickerFragment();
			frag._TimeSelectedHandler = onTimeSelected;
			return frag;
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			DateTime currently = DateTime.Now;

			TimePickerDialog dialog = new TimePickerDialog(Activity, AlertDialog.ThemeHoloLight,this, currently.Hour, currently.Minute, true);
			return dialog;
		}

		public void OnTimeSet(TimePicker view, int hour, int minute)
		{
			// Only Hour and Minute carry meaning; the date part is a constant.
			DateTime selectedTime = new DateTime(2016,1,1,hour, minute, 0);
			_TimeSelectedHandler(selectedTime);
		}
	}
}

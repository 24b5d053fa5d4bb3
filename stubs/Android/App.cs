// Stand-in for Android.App (Mono.Android): the application context and its data folder, dialogs.
using System;
using System.IO;
using Android.Content;
using Android.OS;

namespace Android.App
{
    /// <summary>
    /// The app's process: its context and the private data folder that holds the preferences files and,
    /// as the documents folder, the databases.
    /// </summary>
    public class Application : Context
    {
        private static string dataFolder;

        public static Context Context { get; } = new Application();

        /// <summary>
        /// The device's private storage; XDG_DOCUMENTS_DIR points at it so Environment.SpecialFolder.Personal lands there.
        /// </summary>
        public static string DataFolder
        {
            get
            {
                if (dataFolder == null)
                {
                    DataFolder = System.Environment.GetEnvironmentVariable("VOYAGE_DATA") ?? Path.Combine(Path.GetTempPath(), "voyage-data");
                }
                return dataFolder;
            }
            set
            {
                Directory.CreateDirectory(value);
                dataFolder = Path.GetFullPath(value);
                System.Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", dataFolder);
            }
        }
    }

    public class Dialog
    {
    }

    public class AlertDialog : Dialog
    {
        public const int ThemeHoloLight = 3;
    }

    public class DialogFragment
    {
        public Context Activity { get; set; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => null;
    }

    public class TimePickerDialog : Dialog
    {
        public interface IOnTimeSetListener
        {
            void OnTimeSet(Android.Widget.TimePicker view, int hourOfDay, int minute);
        }

        public TimePickerDialog(Context context, int theme, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView)
        {
            Listener = listener;
            Hour = hourOfDay;
            Minute = minute;
        }

        public IOnTimeSetListener Listener { get; }
        public int Hour { get; }
        public int Minute { get; }
    }

    public class DatePickerDialog : Dialog
    {
        public interface IOnDateSetListener
        {
            void OnDateSet(Android.Widget.DatePicker view, int year, int month, int dayOfMonth);
        }

        public DatePickerDialog(Context context, int theme, IOnDateSetListener listener, int year, int month, int dayOfMonth)
        {
            Listener = listener;
        }

        public IOnDateSetListener Listener { get; }
    }
}

namespace Android.OS
{
    public class Bundle
    {
    }
}

namespace Android.Widget
{
    public class TimePicker
    {
    }

    public class DatePicker
    {
    }
}

namespace Android.Runtime
{
    public static class Extensions
    {
        public static T JavaCast<T>(this object instance) where T : class => instance as T;
    }
}

namespace Android.Views
{
    public class View
    {
    }
}

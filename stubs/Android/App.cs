// Stand-in for Android.App, Android.OS and Android.Net (Mono.Android): the application and its data
// folder, activities run by the device (Android.StandIn.Driver), dialogs and dialog fragments.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.StandIn;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// The app's process: its context and the private data folder that holds the preferences files and,
    /// as the device's home folder, the databases.
    /// </summary>
    public class Application : Context
    {
        private static string dataFolder;

        public static Context Context { get; } = new Application();

        /// <summary>
        /// The device's private storage; HOME and XDG_DOCUMENTS_DIR point at it so that
        /// Environment.SpecialFolder.Personal (on Linux the documents folder) lands there.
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
                System.Environment.SetEnvironmentVariable("HOME", dataFolder);
                System.Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", dataFolder);
            }
        }
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    /// <summary>
    /// A screen. The device creates it from an intent and runs its lifecycle; it keeps its content
    /// view, options menu, open dialogs and the result it hands back to the activity that started it.
    /// </summary>
    public class Activity : Context
    {
        internal View Content;
        internal IMenu OptionsMenu;
        internal readonly List<Dialog> Dialogs = new List<Dialog>();
        internal Activity Caller;
        internal int RequestCode = -1;
        internal Result ResultCode = Result.Canceled;
        internal Intent ResultData;
        internal bool Finishing;

        public Intent Intent { get; set; }
        public string Title { get; set; }
        public View CurrentFocus { get; internal set; }
        public LayoutInflater LayoutInflater => new LayoutInflater(this);
        public MenuInflater MenuInflater => new MenuInflater(this);
        public FragmentManager FragmentManager => new FragmentManager { Activity = this };

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void OnBackPressed() => Finish();

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Runtime.GeneratedEnum] Permission[] grantResults)
        {
        }

        /// <summary>
        /// OnCreate, then (unless it finished itself) the options menu and OnResume.
        /// </summary>
        internal void Create()
        {
            OnCreate(null);
            if (Finishing)
            {
                return;
            }
            IMenu menu = new Menu(this);
            OptionsMenu = OnCreateOptionsMenu(menu) ? menu : null;
            OnResume();
        }

        internal void Resume() => OnResume();

        internal void DeliverResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        public void SetContentView(int layoutResID) => Content = LayoutInflater.Inflate(layoutResID, null);

        public T FindViewById<T>(int id) where T : View => Content?.FindViewById<T>(id);

        public View FindViewById(int id) => Content?.FindViewById(id);

        public void RunOnUiThread(Action action) => UiLoop.Instance.Run(action);

        public void StartActivityForResult(Intent intent, int requestCode) => Driver.Launch(intent, this, requestCode);

        public void SetResult(Result resultCode, Intent data)
        {
            ResultCode = resultCode;
            ResultData = data;
        }

        public void Finish() => Driver.Finish(this);
    }

    public class FragmentManager
    {
        internal Activity Activity;
    }

    public class DialogFragment
    {
        public Activity Activity { get; set; }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => null;

        public void Show(FragmentManager manager, string tag)
        {
            Activity = manager.Activity;
            OnCreateDialog(null).Show();
        }
    }

    /// <summary>
    /// A dialog over its activity; the device shows the open ones and answers them.
    /// </summary>
    public class Dialog
    {
        internal readonly Activity Owner;
        internal bool Cancelable = true;

        public Dialog(Context context)
        {
            Owner = context as Activity ?? Driver.Top;
        }

        public void SetCancelable(bool flag) => Cancelable = flag;

        public void Show() => UiLoop.Instance.Run(() =>
        {
            if (!Owner.Dialogs.Contains(this))
            {
                Owner.Dialogs.Add(this);
            }
        });

        public void Hide() => Dismiss();

        public void Dismiss() => UiLoop.Instance.Run(() => Owner.Dialogs.Remove(this));
    }

    public class AlertDialog : Dialog
    {
        public const int ThemeHoloLight = 3;

        internal string Title;
        internal string Message;
        internal readonly SortedDictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons = new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>();

        public AlertDialog(Context context) : base(context)
        {
        }

        public void SetMessage(string message) => Message = message;

        public class Builder
        {
            private readonly AlertDialog dialog;

            public Builder(Context context)
            {
                dialog = new AlertDialog(context);
            }

            public Builder SetTitle(string title)
            {
                dialog.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                dialog.Message = message;
                return this;
            }

            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-1, text, handler);

            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(-2, text, handler);

            private Builder Button(int which, string text, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.Buttons[which] = (text, handler);
                return this;
            }

            public AlertDialog Show()
            {
                dialog.Show();
                return dialog;
            }
        }
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context)
        {
        }
    }

    public class TimePickerDialog : AlertDialog
    {
        public interface IOnTimeSetListener
        {
            void OnTimeSet(Android.Widget.TimePicker view, int hourOfDay, int minute);
        }

        public TimePickerDialog(Context context, int theme, IOnTimeSetListener listener, int hourOfDay, int minute, bool is24HourView) : base(context)
        {
            Listener = listener;
        }

        internal IOnTimeSetListener Listener { get; }
    }

    public class DatePickerDialog : AlertDialog
    {
        public interface IOnDateSetListener
        {
            void OnDateSet(Android.Widget.DatePicker view, int year, int month, int dayOfMonth);
        }

        public DatePickerDialog(Context context, int theme, IOnDateSetListener listener, int year, int month, int dayOfMonth) : base(context)
        {
            Listener = listener;
        }

        internal IOnDateSetListener Listener { get; }
    }
}

namespace Android.OS
{
    public class Bundle
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public void PutString(string key, string value) => values[key] = value;

        public string GetString(string key, string defaultValue) => values.TryGetValue(key, out string value) ? value : defaultValue;
    }

    public class Handler
    {
    }

    public class Looper
    {
        public static Looper MainLooper { get; } = new Looper();

        public static void Prepare()
        {
        }
    }
}

namespace Android.Net
{
    public class Uri
    {
        private string text;

        public static Uri Parse(string uriString) => new Uri { text = uriString };

        public override string ToString() => text;
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessLocationExtraCommands = "android.permission.ACCESS_LOCATION_EXTRA_COMMANDS";
            public const string AccessNetworkState = "android.permission.ACCESS_NETWORK_STATE";
            public const string BatteryStats = "android.permission.BATTERY_STATS";
            public const string Camera = "android.permission.CAMERA";
            public const string Internet = "android.permission.INTERNET";
            public const string LocationHardware = "android.permission.LOCATION_HARDWARE";
            public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
            public const string ReceiveBootCompleted = "android.permission.RECEIVE_BOOT_COMPLETED";
            public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
        }
    }
}

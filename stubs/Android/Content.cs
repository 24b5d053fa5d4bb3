// Stand-in for Android.Content (Mono.Android): a context whose shared preferences are kept on disk,
// one file per name, in the app's data folder; intents, broadcast receivers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Android.Content
{
    public enum FileCreationMode
    {
        Private = 0,
    }

    public interface ISharedPreferences
    {
        bool Contains(string key);
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor Remove(string key);
        bool Commit();
        void Apply();
    }

    /// <summary>
    /// A preferences file: each read loads it from the current data folder, each commit writes it.
    /// </summary>
    internal class SharedPreferences : ISharedPreferences
    {
        private static readonly object FileLock = new object();
        private readonly string name;

        public SharedPreferences(string name)
        {
            this.name = name;
        }

        private string FilePath => Path.Combine(Android.App.Application.DataFolder, "shared_prefs", name + ".json");

        internal Dictionary<string, JsonElement> Load()
        {
            lock (FileLock)
            {
                return File.Exists(FilePath)
                    ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                    : new Dictionary<string, JsonElement>();
            }
        }

        internal void Store(Dictionary<string, JsonElement> values)
        {
            lock (FileLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            }
        }

        public bool Contains(string key) => Load().ContainsKey(key);

        public string GetString(string key, string defValue) =>
            Load().TryGetValue(key, out JsonElement value) && value.ValueKind == JsonValueKind.String ? value.GetString() : defValue;

        public bool GetBoolean(string key, bool defValue) =>
            Load().TryGetValue(key, out JsonElement value) && (value.ValueKind == JsonValueKind.True || value.ValueKind == JsonValueKind.False) ? value.GetBoolean() : defValue;

        public int GetInt(string key, int defValue) =>
            Load().TryGetValue(key, out JsonElement value) && value.ValueKind == JsonValueKind.Number ? value.GetInt32() : defValue;

        public ISharedPreferencesEditor Edit() => new Editor(this);

        private class Editor : ISharedPreferencesEditor
        {
            private readonly SharedPreferences owner;
            private readonly Dictionary<string, object> changes = new Dictionary<string, object>();

            public Editor(SharedPreferences owner)
            {
                this.owner = owner;
            }

            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor Remove(string key) => Put(key, null);

            private ISharedPreferencesEditor Put(string key, object value)
            {
                changes[key] = value;
                return this;
            }

            public bool Commit()
            {
                lock (FileLock)
                {
                    Dictionary<string, JsonElement> values = owner.Load();
                    foreach (KeyValuePair<string, object> change in changes)
                    {
                        if (change.Value == null)
                        {
                            values.Remove(change.Key);
                        }
                        else
                        {
                            values[change.Key] = JsonSerializer.SerializeToElement(change.Value);
                        }
                    }
                    owner.Store(values);
                }
                return true;
            }

            public void Apply() => Commit();
        }
    }

    public class Context
    {
        public const string InputMethodService = "input_method";
        public const string TelephonyService = "phone";

        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => new SharedPreferences(name);

        public Java.Lang.Object GetSystemService(string name) =>
            name == TelephonyService ? new Android.Telephony.TelephonyManager() : name == InputMethodService ? new Android.Views.InputMethods.InputMethodManager() : null;

        public void StartActivity(Intent intent) => Android.StandIn.Driver.Launch(intent, this as Android.App.Activity, -1);

        /// <summary>
        /// The receiver gets the broadcasts the device sends for the filter's action.
        /// </summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            Android.StandIn.Driver.Receivers.Add((receiver, filter));
            return null;
        }
    }

    public abstract class BroadcastReceiver
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public class IntentFilter
    {
        internal readonly string Action;

        public IntentFilter(string action)
        {
            Action = action;
        }
    }

    /// <summary>
    /// Names the activity class to start (or, for another app, an action and data) and carries extras.
    /// </summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionBatteryChanged = "android.intent.action.BATTERY_CHANGED";

        internal readonly Type Component;
        internal readonly Dictionary<string, object> Extras = new Dictionary<string, object>();

        public Intent()
        {
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Intent(string action, Android.Net.Uri uri = null)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; }
        public Android.Net.Uri Data { get; }

        public Intent PutExtra(string name, string value) => Put(name, value);

        public Intent PutExtra(string name, int value) => Put(name, value);

        private Intent Put(string name, object value)
        {
            Extras[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => Extras.TryGetValue(name, out object value) ? value as string : null;

        /// <summary>
        /// Also reads a number given as text, as the device's start command passes every extra.
        /// </summary>
        public int GetIntExtra(string name, int defaultValue) =>
            Extras.TryGetValue(name, out object value) && (value is int || int.TryParse(value as string, out _)) ? Convert.ToInt32(value) : defaultValue;
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which)
        {
            Which = which;
        }

        public int Which { get; }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Unspecified = -1,
        Portrait = 1,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }
}

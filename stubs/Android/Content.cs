// Stand-in for Android.Content (Mono.Android): a context whose shared preferences are kept on disk,
// one file per name, in the app's data folder.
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
        public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => new SharedPreferences(name);
    }
}

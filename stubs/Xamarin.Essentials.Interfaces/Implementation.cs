// Stand-in for Xamarin.Essentials.Interfaces' implementations: preferences kept as a JSON file of
// key → value in the app's data folder (Android's app-private storage, given by the host through
// VALSAVIO_DATA_DIR), secure storage, and a connectivity object that is only constructed.
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Implementation
{
    public class PreferencesImplementation : IPreferences
    {
        public const string DataDirVariable = "VALSAVIO_DATA_DIR";
        public const string FileName = "preferences.json";

        private readonly string _path;
        private readonly JsonObject _values;

        /// <summary>$VALSAVIO_DATA_DIR/preferences.json, else LocalApplicationData/ValsaVio/preferences.json.</summary>
        public static string DefaultPath
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable(DataDirVariable);
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ValsaVio");
                }
                return Path.Combine(dir, FileName);
            }
        }

        public PreferencesImplementation() : this(DefaultPath)
        {
        }

        public PreferencesImplementation(string path)
        {
            _path = path;
            // The file is read only once, so later writes made by another instance on the same
            // path go unseen; Xamarin.Essentials reads the platform store on every Get.
            _values = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) as JsonObject ?? new JsonObject() : new JsonObject();
        }

        public string Get(string key, string defaultValue) => Read(key, defaultValue);
        public bool Get(string key, bool defaultValue) => Read(key, defaultValue);
        public int Get(string key, int defaultValue) => Read(key, defaultValue);
        public Guid Get(string key, Guid defaultValue)
        {
            var text = Read<string>(key, null);
            return text == null ? defaultValue : Guid.Parse(text);
        }

        public void Set(string key, string value) => Write(key, JsonValue.Create(value));
        public void Set(string key, bool value) => Write(key, JsonValue.Create(value));
        public void Set(string key, int value) => Write(key, JsonValue.Create(value));
        public void Set(string key, Guid value) => Write(key, JsonValue.Create(value.ToString()));

        private T Read<T>(string key, T defaultValue)
        {
            return _values.TryGetPropertyValue(key, out var node) && node != null ? node.GetValue<T>() : defaultValue;
        }

        /// <summary>A null value removes the key. Every write rewrites the whole file.</summary>
        private void Write(string key, JsonNode value)
        {
            if (value == null)
            {
                _values.Remove(key);
            }
            else
            {
                _values[key] = value;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
            File.WriteAllText(_path, _values.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        }
    }

    /// <summary>
    /// Secure storage without the device's keystore: the values sit unencrypted in
    /// secure-storage.json beside the preferences.
    /// </summary>
    public class SecureStorageImplementation : ISecureStorage
    {
        private readonly PreferencesImplementation _values =
            new PreferencesImplementation(Path.Combine(Path.GetDirectoryName(PreferencesImplementation.DefaultPath), "secure-storage.json"));

        public Task<string> GetAsync(string key) => Task.FromResult(_values.Get(key, (string)null));

        public Task SetAsync(string key, string value)
        {
            // A null value removes the key in this stub; Xamarin.Essentials'
            // SecureStorage.SetAsync throws ArgumentNullException for a null value.
            _values.Set(key, value);
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Empty here; Xamarin.Essentials' connectivity reports network access and raises a change
    /// event.
    /// </summary>
    public class ConnectivityImplementation : IConnectivity
    {
    }
}

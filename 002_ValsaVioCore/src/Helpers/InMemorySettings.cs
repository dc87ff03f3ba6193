using System;
using System.Collections.Generic;
using MvvmCross;

namespace ValsaVio.Core.Helpers
{
    /// <summary>
    /// Keeps values for the life of the process only; a missing key reads as the given default,
    /// and setting a null string removes the key, as the permanent preferences do.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class InMemorySettings : IInMemorySettings
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public string Get(string key, string defaultValue) => Read(key, defaultValue);
        public bool Get(string key, bool defaultValue) => Read(key, defaultValue);
        public int Get(string key, int defaultValue) => Read(key, defaultValue);
        public Guid Get(string key, Guid defaultValue) => Read(key, defaultValue);

        public void Set(string key, string value) => Write(key, value);
        public void Set(string key, bool value) => Write(key, value);
        public void Set(string key, int value) => Write(key, value);
        public void Set(string key, Guid value) => Write(key, value);

        private T Read<T>(string key, T defaultValue)
        {
            return _values.TryGetValue(key, out var value) ? (T)value : defaultValue;
        }

        private void Write(string key, object value)
        {
            if (value == null)
            {
                _values.Remove(key);
                return;
            }
            _values[key] = value;
        }
    }
}

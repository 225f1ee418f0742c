// Stand-in for Prism's navigation parameters (Prism.Common, Prism.Navigation).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Prism.Common
{
    public interface IParameters : IEnumerable<KeyValuePair<string, object>>
    {
        void Add(string key, object value);
        bool ContainsKey(string key);
        T GetValue<T>(string key);
    }

    public abstract class ParametersBase : IParameters
    {
        readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => _entries.Any(x => x.Key == key);

        /// <summary>
        /// A missing key, or a value of another type, gives default(T), as Prism does.
        /// </summary>
        public T GetValue<T>(string key)
        {
            foreach (var entry in _entries)
            {
                if (entry.Key != key) continue;
                if (entry.Value is T value) return value;
                if (entry.Value == null) return default;
                // A string is not turned into an enum here, so it gives default, while Prism
                // parses enum values from their text.
                try { return (T)Convert.ChangeType(entry.Value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T)); }
                catch (Exception) { return default; }
            }
            return default;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Prism.Navigation
{
    public interface INavigationParameters : Prism.Common.IParameters { }

    public class NavigationParameters : Prism.Common.ParametersBase, INavigationParameters { }
}

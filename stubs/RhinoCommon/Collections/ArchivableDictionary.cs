// Stand-in for the host SDK's Rhino.Collections.ArchivableDictionary: a string-keyed dictionary of simple
// values (string, Guid, bool, int, long, double, float) and nested dictionaries that the binary archive classes
// (Rhino.FileIO) can write and read. Keys keep the order they were first set in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Collections
{
    public class ArchivableDictionary : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<string> order = new List<string>();
        private readonly Dictionary<string, object> items = new Dictionary<string, object>(StringComparer.Ordinal);

        public ArchivableDictionary()
        {
        }

        public bool Set(string key, ArchivableDictionary val) { return SetValue(key, val); }
        public bool Set(string key, Guid val) { return SetValue(key, val); }
        public bool Set(string key, bool val) { return SetValue(key, val); }
        public bool Set(string key, double val) { return SetValue(key, val); }
        public bool Set(string key, float val) { return SetValue(key, val); }
        public bool Set(string key, int val) { return SetValue(key, val); }
        public bool Set(string key, long val) { return SetValue(key, val); }
        public bool Set(string key, string val) { return SetValue(key, val); }

        /// <summary>Adds the key, or replaces its value in place (the key keeps its position).</summary>
        internal bool SetValue(string key, object val)
        {
            if (key == null) throw new ArgumentNullException(nameof(key));
            if (val == null) return false;
            if (!items.ContainsKey(key)) order.Add(key);
            items[key] = val;
            return true;
        }

        /// <summary>The nested dictionary under the key; null when the key is missing or holds another kind of value.</summary>
        public ArchivableDictionary GetDictionary(string key)
        {
            return TryGetValue(key, out object value) ? value as ArchivableDictionary : null;
        }

        public bool TryGetDictionary(string key, out ArchivableDictionary value)
        {
            value = GetDictionary(key);
            return value != null;
        }

        public bool ContainsKey(string key)
        {
            return key != null && items.ContainsKey(key);
        }

        public bool TryGetValue(string key, out object value)
        {
            value = null;
            return key != null && items.TryGetValue(key, out value);
        }

        /// <summary>The value under the key; throws KeyNotFoundException when it is missing.</summary>
        public object this[string key]
        {
            get
            {
                if (key == null) throw new ArgumentNullException(nameof(key));
                return items[key];
            }
        }

        public string[] Keys { get { return order.ToArray(); } }

        public object[] Values { get { return order.Select(k => items[k]).ToArray(); } }

        internal int Count { get { return order.Count; } }

        /// <summary>A deep copy: nested dictionaries are copied too (the other values are immutable).</summary>
        public ArchivableDictionary Clone()
        {
            var copy = new ArchivableDictionary();
            foreach (var key in order)
            {
                object value = items[key];
                copy.SetValue(key, value is ArchivableDictionary nested ? nested.Clone() : value);
            }
            return copy;
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            foreach (var key in order.ToArray())
            {
                if (items.TryGetValue(key, out object value))
                    yield return new KeyValuePair<string, object>(key, value);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

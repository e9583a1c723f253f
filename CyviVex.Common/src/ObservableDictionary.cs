/*
 * Wraps a Dictionary and reports writes as collection-change events so bindings can follow it.
 * Events carry only the affected values, with no keys or positions. The indexer skips writes that
 * change nothing and, for an existing key, also raises PropertyChanged named by the key's ToString
 * text; Add overwrites a present key instead of rejecting it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace CyviVex.Common
{
    public partial class ObservableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, INotifyCollectionChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// Sole storage; Keys and Values are this dictionary's live collections.
        /// </summary>
        readonly Dictionary<TKey, TValue> _dict;

        public ObservableDictionary()
        {
            _dict = new Dictionary<TKey, TValue>();
        }

        public ICollection<TKey> Keys { get { return _dict.Keys; } }
        public ICollection<TValue> Values { get { return _dict.Values; } }

        public int Count { get { return _dict.Count; } }

        public TValue this[TKey key]
        {
            get
            {
                return _dict[key];
            }
            set
            {
                // Setting "a" to 1 when absent raises Add with 1; setting it to 1 again raises
                // nothing; setting it to 2 raises PropertyChanged "a", then Replace with new 2 and
                // old 1.
                var modifyExists = _dict.ContainsKey(key);
                var eventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, value);

                if (modifyExists)
                {
                    var oldValue = _dict[key];
                    // Uses the value type's default equality, so a distinct object that Equals the
                    // old one also counts as unchanged.
                    if (EqualityComparer<TValue>.Default.Equals(oldValue, value))
                        return;
                    else
                        eventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, oldValue);
                }

                // The dictionary is updated before any event, so handlers read the new value.
                _dict[key] = value;

                if (modifyExists)
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(key.ToString()));

                CollectionChanged?.Invoke(this, eventArgs);
            }
        }

        public void Add(TKey key, TValue value)
        {
            // Writing through the indexer replaces an existing value without an exception and
            // still reports Add, not Replace.
            _dict[key] = value;
            var eventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, value);
            CollectionChanged?.Invoke(this, eventArgs);
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            _dict[item.Key] = item.Value;
            var eventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item.Value);
            CollectionChanged?.Invoke(this, eventArgs);
        }

        public void Clear()
        {
            _dict.Clear();
            // Reset tells listeners to reread everything, since no removed values are listed.
            var eventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            CollectionChanged?.Invoke(this, eventArgs);
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            // Matches only when the key is present and its value equals the given one.
            return _dict.Contains(item);
        }

        public bool ContainsKey(TKey key)
        {
            return _dict.ContainsKey(key);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return _dict.GetEnumerator();
        }

        public bool Remove(TKey key)
        {
            // A missing key returns false with no event.
            if(_dict.ContainsKey(key))
            {
                var value = _dict[key];
                var result = _dict.Remove(key);
                var eventArgs = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, value);
                CollectionChanged?.Invoke(this, eventArgs);
                return result;
            }
            return false;
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return _dict.TryGetValue(key, out value);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _dict.GetEnumerator();
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;
    }
}

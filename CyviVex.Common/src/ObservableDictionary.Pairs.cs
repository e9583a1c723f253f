using System.Collections.Generic;

namespace CyviVex.Common
{
    public partial class ObservableDictionary<TKey, TValue>
    {
        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)_dict).CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Removes the key only while it still holds the given value; the removal raises Remove.
        /// </summary>
        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)_dict).Contains(item) && Remove(item.Key);
        }
    }
}

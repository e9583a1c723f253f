/*
 * Holds formatting arguments as strings. Each value is converted with ToString when the list is
 * built and nulls stay null, so DoL10nFormat can copy them into a string array.
 */
using System;
using System.Collections.Generic;

namespace CyviVex.Controls.L10n
{
    public class L10nList : IEquatable<L10nList>
    {
        private readonly List<string> _list;

        public L10nList(params object[] values)
        {
            _list = new List<string>();
            foreach (var d in values)
            {
                _list.Add(d != null ? d.ToString() : null);
            }
        }

        public int Count => _list.Count;

        public string this[int i] => _list[i];

        public bool Equals(L10nList other)
        {
            if (other == null) return false;
            if (_list.Count != other.Count) return false;
            for (var i = 0; i < _list.Count; i++)
            {
                // Lists are equal only with the same count and the same strings in the same order,
                // compared ordinally.
                if (!string.Equals(_list[i], other[i])) return false;
            }
            return true;
        }

        public void CopyTo(string[] array, int index)
        {
            _list.CopyTo(array, index);
        }
    }
}

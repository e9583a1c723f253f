using System.Collections.Generic;

namespace Breeze2.Utils
{
    public static class SelectableListHelper
    {
        /// <summary>
        /// Moves <paramref name="selected"/> one item down or up <paramref name="items"/>, as
        /// <see cref="ISelectableList.MoveSelection"/> describes. With nothing selected, the first
        /// (going down) or last (going up) item is selected only when
        /// <paramref name="mayCreateSelection"/> is set. At either end the selection stays where it
        /// is. Returns whether it moved.
        /// </summary>
        public static bool MoveSelection<T>(bool downwards, bool mayCreateSelection, IList<T> items, ref T selected)
            where T : class
        {
            if (items.Count == 0)
            {
                return false;
            }

            var index = selected == null ? -1 : items.IndexOf(selected);
            if (index < 0)
            {
                if (!mayCreateSelection)
                {
                    return false;
                }
                selected = downwards ? items[0] : items[items.Count - 1];
                return true;
            }

            var next = index + (downwards ? 1 : -1);
            if (next < 0 || next >= items.Count)
            {
                return false;
            }
            selected = items[next];
            return true;
        }
    }
}

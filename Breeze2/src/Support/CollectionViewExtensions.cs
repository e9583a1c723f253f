/*
 * Adds LINQ-style Any and Count for ICollectionView by enumerating the view, so its filter
 * applies; Any stops at the first item, while Count walks all of them.
 */
using System.ComponentModel;

namespace Breeze2.Support
{
    public static class CollectionViewExtensions
    {
        public static bool Any(this ICollectionView view)
        {
            foreach (object item in view) return true;
            return false;
        }

        public static int Count(this ICollectionView view)
        {
            var count = 0;
            foreach (object item in view) ++count;
            return count;
        }
    }
}

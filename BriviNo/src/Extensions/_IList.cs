using System.Collections.Generic;

namespace BriviNo.Extensions
{
    /// <summary>
    /// IList extensions.
    /// </summary>
    public static class _IList
    {
        #region Extension methods

        /// <summary>
        /// Swaps the two items from the list at the specified indexes.
        /// </summary>
        /// <typeparam name="T">The list type parameter.</typeparam>
        /// <param name="_This">The instance of <see cref="IList{T}"/> to extend.</param>
        /// <param name="_IndexA">The index of first item.</param>
        /// <param name="_IndexB">The index of the other item.</param>
        public static void Swap<T>(this IList<T> _This, int _IndexA, int _IndexB)
        {
            // Swapping an item with itself would be harmless. Returning early just avoids two
            // writes to the list.
            if( _IndexA == _IndexB )
                return;
            var tmp = _This[_IndexA];
            _This[_IndexA] = _This[_IndexB];
            _This[_IndexB] = tmp;
        }
        #endregion
    }
}

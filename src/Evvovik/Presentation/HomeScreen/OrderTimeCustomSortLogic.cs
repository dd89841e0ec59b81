/*
 * Orders IOrderViewModel items by DeltaTimeTicks through the non-generic IComparer interface. The
 * constructor fixes the direction, which defaults to ascending. Compare returns 1 when x has more
 * ticks in ascending order and flips the sign for descending.
 */
using System.Collections;
using System.ComponentModel;
using Evvovik.Presentation.HomeScreen.Contracts;

namespace Evvovik.Presentation.HomeScreen
{
    /// <summary>
    ///  Helper class to perform correct ordering logic
    /// </summary>
    public class OrderTimeCustomSortLogic : IComparer
    {
        private readonly ListSortDirection _sortDirection;

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="sortDirection">SortDirection for correct ordering logic</param>
        public OrderTimeCustomSortLogic(ListSortDirection sortDirection = ListSortDirection.Ascending)
        {
            _sortDirection = sortDirection;
        }

        /// <inheritdoc />
        public int Compare(object x, object y)
        {
            // Non-IOrderViewModel items, including null, compare equal to anything, as do equal
            // tick values.
            if (!(x is IOrderViewModel xOrderViewModel) || !(y is IOrderViewModel yOrderViewModel) ||
                xOrderViewModel.DeltaTimeTicks == yOrderViewModel.DeltaTimeTicks)
            {
                return 0;
            }

            if (xOrderViewModel.DeltaTimeTicks > yOrderViewModel.DeltaTimeTicks)
            {
                // Example: ticks 5 versus 3 give 1 ascending, placing x after y, and -1
                // descending.
                return _sortDirection == ListSortDirection.Ascending ? 1 : -1;
            }

            return _sortDirection == ListSortDirection.Ascending ? -1 : 1;
        }
    }
}

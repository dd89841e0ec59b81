/*
 * Lets an API view filter trigger its WrappingViewFilter's refresh; AssociatedFilter must be set
 * first.
 */
namespace Evvovik.Api.Common.V2.Internal.ViewFilter
{
    internal class FilterUpdater : Evvovik.Api.Common.V2.ViewFilter.IFilterUpdater
    {
        internal WrappingViewFilter AssociatedFilter { get; set; }

        public void InvalidateFilter()
        {
            AssociatedFilter.Invalidate();
        }
    }
}

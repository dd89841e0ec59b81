using System.Collections.Generic;
using VelnoLin.Tools.Types;

namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    /// <summary>
    /// Holds the ordered filter chain of a view and tracks whether it differs from the default.
    /// </summary>
    public interface IFilterHost
    {
        IFenterixReadOnlyList<IFilterChainElement> Filters { get; }
        bool FilterChainDiffersFromDefault { get; }

        /// <summary>
        /// Add should only be called when CanAdd accepts the same filters.
        /// </summary>
        bool CanAdd(IEnumerable<IFenterixViewFilter> filters);

        /// <summary>
        /// Adds given filters to the current filter chain. This DOES NOT replace the currently applied filters.
        /// </summary>
        /// <exception cref="System.ArgumentNullException"/>
        void Add(IEnumerable<IFenterixViewFilter> filters);

        /// <summary>
        /// Adds given filters to the current filter chain. This DOES NOT replace the currently applied filters.
        /// </summary>
        /// <exception cref="System.ArgumentNullException"/>
        void Add(IEnumerable<IFilterChainElement> filters);

        /// <summary>
        /// Removes given filters from the current filter chain. This DOES NOT replace the currently applied filters.
        /// </summary>
        /// <exception cref="System.ArgumentNullException"/>
        void Remove(IEnumerable<IFenterixViewFilter> filters);

        /// <summary>
        /// Empties the chain, so FilterChainDiffersFromDefault then compares an empty chain against
        /// the default.
        /// </summary>
        void ClearFilters();
    }
}

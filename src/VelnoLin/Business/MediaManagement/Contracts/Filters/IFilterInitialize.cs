/*
 * Supplies the view filters that form a default filter chain.
 */
using System.Collections.Generic;

namespace VelnoLin.Business.MediaManagement.Contracts.Filters
{
    public interface IFilterInitialize
    {
        IEnumerable<IFenterixViewFilter> GetDefaultFilterChain();
    }
}

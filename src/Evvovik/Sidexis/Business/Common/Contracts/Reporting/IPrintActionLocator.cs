using System.Collections.Generic;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    /// <summary>
    /// Allows locating available print actions.
    /// </summary>
    public interface IPrintActionLocator
    {
        /// <summary>
        /// Gets any available print actions.
        /// </summary>
        IEnumerable<IPrintAction> PrintActions { get; }
    }
}

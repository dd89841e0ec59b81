/*
 * Exposes the print actions passed to its constructor through the locator contract, storing the
 * sequence as given without enumerating it.
 */
using System.Collections.Generic;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

namespace Evvovik.Sidexis.Business.Common.Reporting
{
    public class PrintActionLocator : IPrintActionLocator
    {
        public PrintActionLocator(IEnumerable<IPrintAction> printActions)
        {
            PrintActions = printActions;
        }

        public IEnumerable<IPrintAction> PrintActions { get; private set; }
    }
}

using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Container.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

namespace Evvovik.Sidexis.Business.Common.Reporting
{
    /// <summary>
    /// Registers the print actions that the print widget offers: each action under its own name, and
    /// the locator that is handed all of them.
    /// </summary>
    public static class PrintActionRegistration
    {
        public static void RegisterPrintAction<TPrintAction>(this IFenterixContainer container) where TPrintAction : IPrintAction
        {
            container.Register<IPrintAction, TPrintAction>(typeof(TPrintAction).FullName);
            container.Register<IEnumerable<IPrintAction>, IPrintAction[]>();
            container.RegisterSingletonInstance<IPrintActionLocator, PrintActionLocator>();
        }
    }
}

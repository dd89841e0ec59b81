using System;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.LegacyVoidPlugins;

namespace Evvovik.Sidexis.Business.Common.Contracts.Import
{
    public enum RegistrationOrder
    {
        /// <summary>
        /// Numbering starts at 1, so Background is 2 and neither member equals 0.
        /// </summary>
        Immediately = 1, // First is used for notification, second for draw update
        Background
    }

    public interface IImportFinishedRegistrar
    {
        /// <summary>
        /// Registers for import finished.
        /// </summary>
        /// <param name="onImportFinished">The onImportFinished  is called for each media element thats imported.</param>
        /// <param name="order">Immediately or background registration call flag.</param>
        /// <returns></returns>
        IDisposable RegisterForImportFinished(Action<ImportInfo> onImportFinished, RegistrationOrder order);
    }
}

/*
 * Pairs an export plugin instance with the string identifier it is persisted under; only the
 * constructor sets either value.
 */
using VelnoLin.Shell.Contracts.Export;

namespace Evvovik.Sidexis.Business.Common.Contracts.Export
{
    public class ExportPluginInfo
    {
        public ExportPluginInfo(string persistenceIdentifier, IExportPlugin instance)
        {
            PersistenceIdentifier = persistenceIdentifier;
            Instance = instance;
        }

        public string PersistenceIdentifier { get; private set; }
        public IExportPlugin Instance { get; private set; }
    }
}

/*
 * Extension methods that pick the plugins of an IExportPluginsFactory by the interface their
 * Instance implements.
 */
namespace Evvovik.Sidexis.Business.Common.Export
{
    using System.Collections.Generic;
    using System.Linq;
    using Contracts.Export;
    using VelnoLin.Shell.Contracts.Export;

    public static class ExportPluginsFactoryExtensions
    {
        public static IEnumerable<IReportExportPlugin> GetReportExportPlugins(this IExportPluginsFactory exportPluginsFactory)
        {
            // GetAllExportPlugins runs at call time, while Select and OfType are deferred until
            // enumeration. OfType drops nulls and other types, so an instance implementing both
            // interfaces appears in both results.
            return exportPluginsFactory.GetAllExportPlugins().Select(p => p.Instance).OfType<IReportExportPlugin>();
        }

        public static IEnumerable<IPrintPlugin> GetPrintPlugins(this IExportPluginsFactory exportPluginsFactory)
        {
            return exportPluginsFactory.GetAllExportPlugins().Select(p => p.Instance).OfType<IPrintPlugin>();
        }
    }
}

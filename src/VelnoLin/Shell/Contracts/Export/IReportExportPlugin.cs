namespace VelnoLin.Shell.Contracts.Export
{
    /// <summary>
    /// Export plug-in that writes an ExportableReport; Name identifies the plug-in.
    /// </summary>
    public interface IReportExportPlugin : IExportPlugin
    {
            /// <summary>
            /// Name of IReportExportPlugin
            /// </summary>
            string Name { get; }

            /// <summary>
            /// Export ExportableReport
            /// </summary>
            void ExportReport(ExportableReport exportableReport);
        }
}

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    /// <summary>
    /// Responsible for IReportBuilders that can create reports.
    /// </summary>
    public interface IReportBuilderInternal<TContext> : IReportBuilder
    {
        /// <summary>
        /// Gets an instance of type T.
        /// </summary>
        TContext Context { get; set; }
    }
}

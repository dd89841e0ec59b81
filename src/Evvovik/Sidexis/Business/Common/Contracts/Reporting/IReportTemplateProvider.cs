/*
 * Looks up a report document template by its type id and style id.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    public interface IReportTemplateProvider
    {
        IReportDocument GetTemplate(object typeId, object styleId);
    }
}

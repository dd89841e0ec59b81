/*
 * Starts a print workflow for a print object of any type.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    public interface IPrintWorkflow
    {
        void Start(object printObject);
    }
}

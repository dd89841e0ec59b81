/*
 * Controller for the tools area that exposes only a close operation.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.ToolsArea
{
    public interface IToolsAreaController
    {
        void Close();
    }
}

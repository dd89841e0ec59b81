/*
 * Base contract exposing an order model and whether it is Fmx compatible.
 */
using VelnoLin.Business.OrderManagement.Contracts;

namespace Evvovik.Sidexis.Business.Common.Contracts.Exposure
{
    public interface IOrderSource
    {
        IOrderModel OrderModel { get; }

        bool IsCompatibleToFmx { get; }
    }
}

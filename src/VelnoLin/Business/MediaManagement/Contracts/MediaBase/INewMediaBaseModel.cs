/*
 * Setup contract for new media: add children, set an order, and insert, optionally keeping the
 * state incomplete.
 */
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Tools.Extensions.Mixins;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    public interface INewMediaBaseModel : IMixinHost
    {
        void AddChild(IMediaBaseModel mediaBaseModel);
        void SetOrder(IOrderModel orderModel);
        void Insert(bool keepStateIncomplete = false);
    }
}

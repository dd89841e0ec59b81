using VelnoLin.Business.OrderManagement.Contracts;

namespace Evvovik.Presentation.HomeScreen.Contracts
{
    /// <summary>
    /// Contract of the view model OrderViewModel, as the modules and views use it.
    /// </summary>
    public interface IOrderViewModel
    {
        IOrderModel OrderModel { get; }

        long DeltaTimeTicks { get; }

        void RefreshDeltaTime();
    }
}

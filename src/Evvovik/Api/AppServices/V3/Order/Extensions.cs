using System;

namespace Evvovik.Api.AppServices.V3.Order
{
    internal static class Extensions
    {
        /// <summary>
        /// The reverse of the state mapping of OrderConverter, one to one; a value without a
        /// case throws.
        /// </summary>
        public static VelnoLin.Tools.Order.OrderState ToFenterix(this Types.Order.OrderState orderState)
        {
            switch (orderState)
            {
                case Types.Order.OrderState.Opened:
                    return VelnoLin.Tools.Order.OrderState.Scheduled;
                case Types.Order.OrderState.Pending:
                    return VelnoLin.Tools.Order.OrderState.Accepted;
                case Types.Order.OrderState.Committed:
                    return VelnoLin.Tools.Order.OrderState.InProgress;
                case Types.Order.OrderState.Closed:
                    return VelnoLin.Tools.Order.OrderState.Completed;
                default:
                    throw new ArgumentOutOfRangeException(nameof(orderState));
            }
        }
    }
}

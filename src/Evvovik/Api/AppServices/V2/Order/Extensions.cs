using Evvovik.Api.AppServices.V2.Types.Order;

namespace Evvovik.Api.AppServices.V2.Order
{
    using System;
    using VelnoLin.Tools.Order;

    /// <summary>
    ///     Beinhaltet statischen Erweiterungen der App-Service-Order-DTOs.
    /// </summary>
    internal static class Extensions
    {
        /// <summary>
        ///     Wandelt den App-Service-Order-State-DTO in einen Order-Order-State-DTO um.
        /// </summary>
        /// <param name="that">Die App-Service-Order-State-DTO-Instanz.</param>
        /// <returns>Der umgewandeltet &quot;App-Service&quot;-Order-State-DTO in einen &quot;Order&quot;-OrderStateDTO mit den entsprechenden Werten.</returns>
        public static OrderState ToFenterix(this Types.Order.OrderState that)
        {
            // Maps by explicit case instead of by numeric value, so the two enums may differ in
            // numbering; a new member on the API side needs a case here or it is rejected with
            // ArgumentOutOfRangeException.
            switch (that)
            {
                case Types.Order.OrderState.accepted:
                    return OrderState.Accepted;
                case Types.Order.OrderState.completed:
                    return OrderState.Completed;
                case Types.Order.OrderState.scheduled:
                    return OrderState.Scheduled;
                case Types.Order.OrderState.inProgress:
                    return OrderState.InProgress;
                default:
                    throw new ArgumentOutOfRangeException("that");
            }
        }
    }
}

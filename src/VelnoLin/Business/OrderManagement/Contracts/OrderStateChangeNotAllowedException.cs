#region

using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools.Order;

#endregion

namespace VelnoLin.Business.OrderManagement.Contracts
{
  /// <summary>
  /// Exception thrown if the state change of an order is not allowed
  /// </summary>
  public class OrderStateChangeNotAllowedException : FenterixBaseException
  {
    /// <summary>
    /// The old and new states are only stored here; nothing in this class reads them.
    /// </summary>
    private readonly OrderState _oldOrderState;
    private readonly OrderState _newOrderState;

    /// <summary>
    /// Ctor
    /// </summary>
    /// <param name="oldOrderState"></param>
    /// <param name="newOrderState"></param>
    public OrderStateChangeNotAllowedException(OrderState oldOrderState, OrderState newOrderState)
    {
      _oldOrderState = oldOrderState;
      _newOrderState = newOrderState;
    }
  }
}

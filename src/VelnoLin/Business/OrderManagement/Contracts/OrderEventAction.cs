#region

using VelnoLin.Tools.Extensions.Events;

#endregion

namespace VelnoLin.Business.OrderManagement.Contracts
{
  /// <summary>
  /// Order created/deleted/modified event type
  /// </summary>
  public enum OrderEventAction
  {
    /// <summary>
    /// The order of these values sets their numeric values, so reordering them changes any stored
    /// or compared numbers.
    /// </summary>
    Created,
    Deleted,
    Modified
  }
}

#region

using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Types;
using System;
using System.Linq;

#endregion

namespace VelnoLin.Business.OrderManagement.Contracts
{
  /// <summary>
  /// Extension methods for <see cref="IOrderModel"/>
  /// </summary>
  public static class OrderExtensions
  {
    #region Methods

    /// <summary>
    /// Build reason-string for xG UI
    /// </summary>
    /// <param name="orderModel"></param>
    /// <param name="isDentalSchemaFdi"></param>
    /// <returns></returns>
    public static string BuildXgReasonString(this IOrderModel orderModel, bool isDentalSchemaFdi)
    {
      Assertion.NotNull(orderModel, nameof(orderModel));
      return BuildXgReasonString(orderModel.ClassicRegions, orderModel.Reason, isDentalSchemaFdi);
    }

    /// <summary>
    /// Build reason-string for xG UI
    /// </summary>
    /// <param name="classicRegions"></param>
    /// <param name="reason"></param>
    /// <param name="isDentalSchemaFdi"></param>
    /// <returns></returns>
    public static string BuildXgReasonString(this ClassicRegionCollection classicRegions, string reason, bool isDentalSchemaFdi)
    {
      // An empty collection is allowed, but null is not, because Any() and ToLocalizedCsv need an
      // instance.
      Assertion.NotNull(classicRegions, nameof(classicRegions));

      // With no regions, the reason alone is shown, and each "|" becomes a line break; "| " is
      // replaced first so the space after the bar is dropped, e.g. "a| b|c" becomes three lines
      // "a", "b", "c".
      if (!classicRegions.Any())
      {
        return reason != null
          ? reason.Replace("| ", Environment.NewLine).Replace("|", Environment.NewLine)
          : string.Empty;
      }

      // Regions come first, e.g. a region list plus "pain" gives "<regions>: pain"; the "|"
      // separators are not expanded on this path.
      var displayedRegionsCsv = classicRegions.ToLocalizedCsv(isDentalSchemaFdi);
      if (!string.IsNullOrEmpty(reason))
      {
        return displayedRegionsCsv + ": " + reason;
      }

      return displayedRegionsCsv;
    }

    #endregion
  }
}

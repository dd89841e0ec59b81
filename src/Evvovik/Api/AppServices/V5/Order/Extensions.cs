using System;
using Evvovik.Api.AppServices.V5.Types.Order;



namespace Evvovik.Api.AppServices.V5.Order
{
   /// <summary>
   /// Maps order enums between the public API types and the internal VelnoLin types; every mapping
   /// throws ArgumentOutOfRangeException for an unmapped value, so adding an enum member means
   /// adding a case here.
   /// </summary>
   public static class Extensions
   {
      /// <summary>
      /// OrderConverter maps the states back, so the two mappings must stay symmetric.
      /// </summary>
      public static VelnoLin.Tools.Order.OrderState ToFenterix(this Types.Order.OrderState orderState)
      {
         switch (orderState)
         {
            case Types.Order.OrderState.scheduled:  return VelnoLin.Tools.Order.OrderState.Scheduled;
            case Types.Order.OrderState.accepted:   return VelnoLin.Tools.Order.OrderState.Accepted;
            case Types.Order.OrderState.inProgress: return VelnoLin.Tools.Order.OrderState.InProgress;
            case Types.Order.OrderState.completed:  return VelnoLin.Tools.Order.OrderState.Completed;
            default:                              throw new ArgumentOutOfRangeException(nameof(orderState));
         }
      }


      public static VelnoLin.Tools.Order.OrderExecutionMode ToFenterix(this OrderExecutionMode? orderExecutionMode)
      {
         // A missing execution mode from the caller means AutoAccept, so clients may omit the
         // field.
         if (orderExecutionMode == null) return VelnoLin.Tools.Order.OrderExecutionMode.AutoAccept;

         switch (orderExecutionMode)
         {
            case OrderExecutionMode.AutoAccept: return VelnoLin.Tools.Order.OrderExecutionMode.AutoAccept;
            case OrderExecutionMode.Manual:     return VelnoLin.Tools.Order.OrderExecutionMode.Manual;
            default:                            throw new ArgumentOutOfRangeException(nameof(orderExecutionMode));
         }
      }


      public static OrderExecutionMode ToAppServiceDto(this VelnoLin.Tools.Order.OrderExecutionMode? orderExecutionMode)
      {
         // An internal null also reads as AutoAccept, so API clients never see a null execution
         // mode.
         if (orderExecutionMode == null) return OrderExecutionMode.AutoAccept;

         switch (orderExecutionMode)
         {
            case VelnoLin.Tools.Order.OrderExecutionMode.AutoAccept: return OrderExecutionMode.AutoAccept;
            case VelnoLin.Tools.Order.OrderExecutionMode.Manual:     return OrderExecutionMode.Manual;
            default:                                               throw new ArgumentOutOfRangeException(nameof(orderExecutionMode));
         }
      }

      /// <summary>
      /// One case per internal scan mode; an internal value without a public counterpart fails the
      /// whole conversion instead of being dropped.
      /// </summary>
      public static ScanMode ToAppServiceDto(this VelnoLin.Tools.Order.ScanMode scanMode)
      {
         switch (scanMode)
         {
            case VelnoLin.Tools.Order.ScanMode.dostandard:  return ScanMode.Standard;
            case VelnoLin.Tools.Order.ScanMode.dooem:       return ScanMode.Oem;
            case VelnoLin.Tools.Order.ScanMode.doservice:   return ScanMode.Service;
            case VelnoLin.Tools.Order.ScanMode.doaccept:    return ScanMode.Acceptance;
            case VelnoLin.Tools.Order.ScanMode.doconst:     return ScanMode.Constancy;
            case VelnoLin.Tools.Order.ScanMode.dotemplate:  return ScanMode.Template;
            default:                                                 throw new ArgumentOutOfRangeException(nameof(scanMode));
         }
      }
   }
}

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
      /// Failed maps to FileError; OrderConverter maps FileError back to Failed, so the two
      /// mappings must stay symmetric.
      /// </summary>
      public static VelnoLin.Tools.Order.OrderState ToFenterix(this Types.Order.OrderState orderState)
      {
         switch (orderState)
         {
            case Types.Order.OrderState.Failed:   return VelnoLin.Tools.Order.OrderState.FileError;
            case Types.Order.OrderState.Aborted:  return VelnoLin.Tools.Order.OrderState.Aborted;
            case Types.Order.OrderState.Done:     return VelnoLin.Tools.Order.OrderState.Done;
            case Types.Order.OrderState.Running:  return VelnoLin.Tools.Order.OrderState.Running;
            default:                              throw new ArgumentOutOfRangeException(nameof(orderState));
         }
      }


      public static VelnoLin.Tools.Order.OrderExecutionMode ToFenterix(this OrderExecutionMode? orderExecutionMode)
      {
         // A missing execution mode from the caller means Immediate, so clients may omit the
         // field.
         if (orderExecutionMode == null) return VelnoLin.Tools.Order.OrderExecutionMode.Immediate;

         switch (orderExecutionMode)
         {
            case OrderExecutionMode.Immediate:  return VelnoLin.Tools.Order.OrderExecutionMode.Immediate;
            case OrderExecutionMode.Later:      return VelnoLin.Tools.Order.OrderExecutionMode.Later;
            default:                            throw new ArgumentOutOfRangeException(nameof(orderExecutionMode));
         }
      }


      public static OrderExecutionMode ToAppServiceDto(this VelnoLin.Tools.Order.OrderExecutionMode? orderExecutionMode)
      {
         // An internal null also reads as Immediate, so API clients never see a null execution
         // mode.
         if (orderExecutionMode == null) return OrderExecutionMode.Immediate;

         switch (orderExecutionMode)
         {
            case VelnoLin.Tools.Order.OrderExecutionMode.Immediate: return OrderExecutionMode.Immediate;
            case VelnoLin.Tools.Order.OrderExecutionMode.Later:     return OrderExecutionMode.Later;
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
            case VelnoLin.Tools.Order.ScanMode.Unidentified:          return ScanMode.Unidentified;
            case VelnoLin.Tools.Order.ScanMode.ClassicIntra:          return ScanMode.ClassicIntra;
            case VelnoLin.Tools.Order.ScanMode.OcclusaIntra:          return ScanMode.OcclusaIntra;
            case VelnoLin.Tools.Order.ScanMode.OcclusaOrtho:          return ScanMode.OcclusaOrtho;
            case VelnoLin.Tools.Order.ScanMode.OrthoTomographPaAna:   return ScanMode.OrthoTomographPaAna;
            case VelnoLin.Tools.Order.ScanMode.OrthoTomographStitch:  return ScanMode.OrthoTomographStitch;
            default:                                                 throw new ArgumentOutOfRangeException(nameof(scanMode));
         }
      }
   }
}

/*
 * Reads single-letter options from an x-ray parameter string and uses them to build panorama
 * logical names. The string is a space-separated list of tokens of the form "letter,value", and an
 * option counts as set only when its value is exactly "1". GetPanoramaLogicalName appends the
 * panorama type to the base panorama name and then adds at most one suffix chosen from those
 * options.
 */
using System;
using System.Linq;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
   public static class XRayParamsExtensions
   {
      public static string GetPanoramaLogicalName(PanoramaType panoramaType, string xRayParams)
      {
         switch (panoramaType)
         {
            case PanoramaType.P1:
               return GetMostSpecificLogicalName(DescriptorLogicalNames.XRay2D_Extraoral_Panorama + ".P1", xRayParams);

            case PanoramaType.P2:
               return GetMostSpecificLogicalName(DescriptorLogicalNames.XRay2D_Extraoral_Panorama + ".P2", xRayParams);

            case PanoramaType.P10:
               return GetMostSpecificLogicalName(DescriptorLogicalNames.XRay2D_Extraoral_Panorama + ".P10", xRayParams);

            default:
               // Every PanoramaType other than P1, P2 and P10 ends here with an exception.
               throw new InvalidOperationException("Given classic take ype was not a panorama type");
         }
      }

      /// <summary>
      /// Constant magnification wins over artifact reduction. For P1 with "Z,1 W,1" the result is
      /// "XRay2D.Extraoral.Panorama.P1_C", never a combined suffix, and with neither option set the
      /// name stays unchanged.
      /// </summary>
      private static string GetMostSpecificLogicalName(string logicalName, string xRayParams)
      {
         // C
         if (HasConstantMagnification(xRayParams))
         {
            return logicalName + "_C";
         }
         // A
         if (HasArtifactReduction(xRayParams))
         {
            return logicalName + "_A";
         }
         return logicalName;
      }

      public static bool HasConstantMagnification(string xRayParams)
      {
         return TryGetParameterValue(xRayParams, "Z") == "1";
      }

      public static bool HasArtifactReduction(string xRayParams)
      {
         return TryGetParameterValue(xRayParams, "W") == "1";
      }

      private static string TryGetParameterValue(string xRayParams, string specificOption)
      {
         // Null, empty or blank input yields null, so both Has checks return false.
         if (string.IsNullOrWhiteSpace(xRayParams))
         {
            return null;
         }
         var options = xRayParams.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
         // A missing option gives null. If the option appears twice, for example "Z,1 Z,0",
         // SingleOrDefault throws InvalidOperationException. Replace strips every "Z," inside the
         // matched token, not only the prefix.
         return options.SingleOrDefault(csvPart => csvPart.StartsWith(specificOption + ","))?.Replace(specificOption + ",", "");
      }
   }
}

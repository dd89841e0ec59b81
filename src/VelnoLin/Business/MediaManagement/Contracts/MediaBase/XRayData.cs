/*
 * Carries one x-ray's indication text and four numeric exposure values. The setters are private,
 * so the values are fixed by the constructor. A default(XRayData), which every struct allows, has
 * a null Indication and zeros for all four numbers.
 */
namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
#pragma warning disable CA1815 // Struct should override Equals & Equality operators
   public struct XRayData
#pragma warning restore CA1815 // Struct should override Equals & Equality operators
   {
      public XRayData(string indication, double doseAreaProduct, double radiationOnTime, double tubeCurrent, double tubeVoltage)
      {
         Indication = indication;
         DoseAreaProduct = doseAreaProduct;
         RadiationOnTime = radiationOnTime;
         TubeCurrent = tubeCurrent;
         TubeVoltage = tubeVoltage;
      }

      public string Indication { get; private set; }

      public double DoseAreaProduct { get; private set; }

      public double RadiationOnTime { get; private set; }

      public double TubeCurrent { get; private set; }

      public double TubeVoltage { get; private set; }
   }
}

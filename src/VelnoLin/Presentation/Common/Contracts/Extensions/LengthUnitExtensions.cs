/*
 * Maps a LogicalUnit to its localized display label from BasicResources. Micrometer and MESO share
 * the millimetre label, and PhysicalUnit shares the MillimeterRef label.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Resources.Properties;

namespace VelnoLin.Presentation.Common.Contracts.Extensions
{
    public static class LengthUnitExtensions
    {
        public static string ToDisplayText(this LogicalUnit logicalUnit)
        {
            switch (logicalUnit)
            {
                case LogicalUnit.Pixel:
                    return BasicResources.Pixel;
                case LogicalUnit.MillimeterRef:
                    return BasicResources.MillimeterRef;
                case LogicalUnit.MillimeterStar:
                    return BasicResources.MillimeterStar;
                case LogicalUnit.Micrometer:
                case LogicalUnit.MESO:
                    // The frame's lengths are in mm: an image of known pixel size, a volume.
                    return BasicResources.Millimeter;
                case LogicalUnit.PhysicalUnit:
                    // Calibrated against a reference measurement.
                    return BasicResources.MillimeterRef;
                // Any value without a case, such as an integer cast to LogicalUnit, throws instead
                // of returning a label.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}

using System;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Resources.Properties;

namespace VelnoLin.Presentation.Common.Contracts.Extensions
{
    /// <summary>
    /// Display names for measurement units, taken from the localized BasicResources strings.
    /// </summary>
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
                default:
                    // Any other unit throws, so a new LogicalUnit member needs a case here before
                    // it can be displayed.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}

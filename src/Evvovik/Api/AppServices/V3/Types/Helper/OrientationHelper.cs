using System;
using Evvovik.Api.AppServices.V3.Types.Media;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;

namespace Evvovik.Api.AppServices.V3.Types.Helper
{
    public static class OrientationHelper
    {
        /// <summary>
        /// The sensor turned by 0, 90, 180 and 270 degrees is, in this order, the vertical sensor
        /// at the bottom, the horizontal one on the left, the vertical one at the top and the
        /// horizontal one on the right. Values outside the four members throw.
        /// </summary>
        public static SensorOrientation ConvertToDomainType(IntraoralSensorOrientation orientation)
        {
            switch (orientation)
            {
                case IntraoralSensorOrientation.Zero:
                    return SensorOrientation.VerticalBottom;
                case IntraoralSensorOrientation.Ninety:
                    return SensorOrientation.HorizontalLeft;
                case IntraoralSensorOrientation.OneEighty:
                    return SensorOrientation.VerticalTop;
                case IntraoralSensorOrientation.TwoSeventy:
                    return SensorOrientation.HorizontalRight;
                default:
                    throw new ArgumentOutOfRangeException(nameof(orientation), orientation, null);
            }
        }
    }
}

/*
 * Sensor orientations with explicit values; zero means Undefined, which is also the enum's default
 * value.
 */
namespace Evvovik.Sidexis.Business.Common.Contracts.Viewsets
{
    public enum SensorOrientation
    {
        Undefined = 0,
        VerticalBottom = 1,
        HorizontalLeft = 2,
        VerticalTop = 3,
        HorizontalRight = 4
    }
}

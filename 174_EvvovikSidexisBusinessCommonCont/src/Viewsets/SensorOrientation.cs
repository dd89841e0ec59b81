namespace Evvovik.Sidexis.Business.Common.Contracts.Viewsets
{
    public enum SensorOrientation
    {
        /// <summary>
        /// The explicit values may be persisted, so do not renumber them.
        /// </summary>
        Undefined = 0,
        VerticalBottom = 1,
        HorizontalLeft = 2,
        VerticalTop = 3,
        HorizontalRight = 4,

        // The names that the exposure's viewset editor uses for the same orientations: turned by 0, 90, 180 and
        // 270 degrees (the API's order), and the default orientations of the tooth groups, upper and lower
        // anterior teeth on the two vertical, right and left posterior teeth on the two horizontal ones.
        None = Undefined,
        Degree000 = VerticalBottom,
        Degree090 = HorizontalLeft,
        Degree180 = VerticalTop,
        Degree270 = HorizontalRight,
        ToothUp = VerticalBottom,
        ToothRight = HorizontalLeft,
        ToothUpMesial = VerticalTop,
        ToothUpDistal = HorizontalRight
    }
}

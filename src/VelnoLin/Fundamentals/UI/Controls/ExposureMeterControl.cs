namespace VelnoLin.Fundamentals.UI.Controls
{
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Shows an exposure value within its range; the template of a derived control draws the scale
    /// and places the thumb at Value between Minimum and Maximum.
    /// </summary>
    public class ExposureMeterControl : RangeBase
    {
    }
}

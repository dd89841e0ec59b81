namespace VelnoLin.Data.Dto.Viewsets
{
    using System.Windows;

    /// <summary>
    /// Inside this namespace Rect means the viewset type, so WPF types are fully qualified.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Convert Viewset Rectangle to the System.Windows Rectangle.
        /// </summary>
        /// <param name="viewsetRect">The Viewset Rectangle.</param>
        /// <returns>System.Windows Rectangle.</returns>
        public static System.Windows.Rect ToWpfRect(this Rect viewsetRect)
        {
            // WPF Size throws ArgumentException for negative width or height.
            return new System.Windows.Rect(new System.Windows.Point(viewsetRect.X, viewsetRect.Y), new System.Windows.Size(viewsetRect.Width, viewsetRect.Height));
        }
    }
}

using System.Windows;

/// <summary>
/// Contains the method-extensions for the <see cref="Size"/> type.
/// </summary>
public static class SizeExtensions
{
    /// <summary>
    /// Applies the given scaling factor to the Height and Width of the specified Size.
    /// </summary>
    /// <param name="me">The Size to scale.</param>
    /// <param name="scalarValue">The factor to scale by.</param>
    /// <returns>Returns a new instance of a Size, scaled by the factor provided.</returns>
    public static Size Multiply(this Size me, double scalarValue)
    {
        // A negative factor throws, because Size rejects negative dimensions. For example, 100x50
        // scaled by 1.5 gives 150x75.
        return new Size(me.Width * scalarValue, me.Height * scalarValue);
    }
}

namespace VelnoLin.Presentation.Controls.Converter
{
  using System.Windows;

  /// <summary>
  /// Holds collection of Resource Keys defined for controls within the <b><c>VelnoLin.Presentation.Controls</c></b> assembly
  /// </summary>
  public class ConverterResourceKeys
  {
    /// <summary>
    /// Value Converter which offsets input with a certain margin
    /// <para>
    /// For further implementation details see <see cref="OffsetWithMarginConverter"/>
    /// </para>
    /// </summary>
    public static readonly ComponentResourceKey OffsetWithMarginConverterKey = new(typeof(ConverterResourceKeys), typeof(OffsetWithMarginConverter));

    /// <summary>
    /// Value Converter which offsets input with a certain margin and negates the result.
    /// <para>
    /// For further implementation details see <see cref="NegativeOffsetWithMarginConverter"/>
    /// </para>
    /// </summary>
    public static readonly ComponentResourceKey NegativeOffsetWithMarginConverterKey = new(typeof(ConverterResourceKeys), typeof(NegativeOffsetWithMarginConverter));

    /// <summary>
    /// Value Converter which converts an Image (via imagepath or ImageUri) to a CachedBrush. It prevents duplicate images being loaded into memory;
    /// <para>
    /// For further implementation details see <see cref="ImageToCachedBrushConverter"/>
    /// </para>
    /// </summary>
    public static readonly ComponentResourceKey ImageToCachedBrushConverterKey = new ComponentResourceKey(typeof(ConverterResourceKeys), typeof(ImageToCachedBrushConverter));
  }
}

namespace Evvovik.Api.Common.V2.Acquisition
{
  /// <summary>
  /// A closed set of image kinds. The constructor is private, so the static instances are the only
  /// values, and references to them can be compared directly.
  /// </summary>
  public class RasterImageTypes
  {
    public static readonly RasterImageTypes Image2D_Intraoral = new RasterImageTypes("Image2D.Intraoral");
    public static readonly RasterImageTypes Image2D = new RasterImageTypes("Image2D");
    public static readonly RasterImageTypes Image2D_ColorPhoto = new RasterImageTypes("Image2D.ColorPhoto");

    /// <summary>
    /// The logical name is passed through unchanged and is not checked for null or empty.
    /// </summary>
    private RasterImageTypes(string descriptorLogicalName)
    {
      this.DescriptorLogicalName = descriptorLogicalName;
    }

    public string DescriptorLogicalName { get; private set; }
  }
}

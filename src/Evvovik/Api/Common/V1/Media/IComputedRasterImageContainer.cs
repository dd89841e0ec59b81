namespace Evvovik.Api.Common.V1.Media
{
  public interface IComputedRasterImageContainer : IRasterImageContainer
  {
    /// <summary>
    /// <para>Returns the original image, based on which this image was calculated (panoramic projection, filtered image etc.).</para>
    /// </summary>
    IOriginalRasterImageContainer OriginalRasterImage { get; }
  }
}

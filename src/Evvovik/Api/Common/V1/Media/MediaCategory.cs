/*
 * Kinds of media content, used by MediaDescriptorConfiguration to classify a descriptor.
 */
namespace Evvovik.Api.Common.V1.Media
{
  public enum MediaCategory
  {
    RasterImage,
    VectorImage,
    Scan,
    Volume,
    VolumeSequence,
    Extension,
    Mesh,
    TextureSequence,
    Report,
    VideoSequence,
    Audio,
    Protocol,
    Documentation,
    Blob,
    Surface,
  }
}

namespace Evvovik.Api.Common.V2.Media
{
  /// <summary>
  /// The category of a media descriptor; each member has the platform category of the same name.
  /// </summary>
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
    Surface
  }
}

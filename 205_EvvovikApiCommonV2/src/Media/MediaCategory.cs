namespace Evvovik.Api.Common.V2.Media
{
  /// <summary>
  /// The category of a media descriptor; each member has the platform category of the same name.
  /// </summary>
  public enum MediaCategory
  {
    OriginalRasterImage,
    ComputedRasterImage,
    Extension,
    Audio,
    Video,
    Text,
    Curve,
    Anamnesis,
    ThreeD,
    InvisionMirroredImage,
    InvisionScanPoints,
    ReferencePoints,
    UserInputStudyModel,
    Set,
    Scan
  }
}

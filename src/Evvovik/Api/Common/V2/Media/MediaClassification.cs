namespace Evvovik.Api.Common.V2.Media
{
  /// <summary>
  /// The classification of a media descriptor; each member has the platform classification of the same name.
  /// </summary>
  public enum MediaClassification
  {
    Void,
    ExtraoralXRay,
    ExtraoralXRayOPG,
    ExtraoralXRayCeph,
    ExtraoralXRayCephLateral,
    ExtraoralXRayCephAP,
    ExtraoralXRayCephPA,
    ExtraoralXRayTransversal,
    ExtraoralXRayLongitudinal,
    ExtraoralXRayAxial,
    ExtraoralXRayCoronal,
    ExtraoralXRaySagittal,
    ExtraoralXRayBitewing,
    ExtraoralXRayTMJ,
    ExtraoralXRaySinus,
    ExtraoralXRayVolume,
    ExtraoralMRVolume,
    ExtraoralPhoto,
    ExtraoralPhotoStatus,
    ExtraoralVideo,
    IntraoralXRay,
    IntraoralXRayStatus,
    IntraoralXRayBitewing,
    IntraoralXRayEndoSequence,
    IntraoralPhoto,
    IntraoralPhotoStatus,
    IntraoralVideo,
    Photo,
    AcceptanceTest,
    ConstancyTest,
    Service,
    Planning
  }
}

namespace Evvovik.Api.Common.V2.Media
{
  /// <summary>
  /// The classification of a media descriptor; each member has the platform classification of the same name.
  /// </summary>
  public enum MediaClassification
  {
    PanorexImage,
    ClassicOpgOrfOr9,
    ClassicOpgBiscanOr8,
    ClassicOpgTriscanOr12,
    ClassicOpgQuadscanOr12,
    ClassicOpgHexascan9,
    ClassicOpgHexascan10,
    ClassicOpgHexascanOr15,
    ClassicOpgOctascan9,
    ClassicOpgOctascan12,
    ClassicOpgDecascan,
    ClassicIntraoralImage,
    ClassicStandard2DImage,
    ClassicCephalographOrCephalometricProjection,
    ClassicMammography,
    ClassicTomosynthesis,
    ClassicScorIntraoral,
    ClassicCyclops,
    ClassicCeph3D,
    ClassicCeph3DOld,
    ClassicCeph3DSlice,
    CadrixMicro,
    ClassicCadrixMicroMarker,
    ClassicExtraoral3D,
    ClassicIntraoral3D,
    ClassicPointSet,
    ClassicIntraOralColor,
    ClassicOpgTmj,
    ClassicOpgSinus,
    ClassicCephalographPa,
    ClassicVolume3D,
    ClassicSlice2D
  }
}

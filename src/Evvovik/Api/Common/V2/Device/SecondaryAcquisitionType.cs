namespace Evvovik.Api.Common.V2.Device
{
  /// <summary>
  /// The X-ray subtype of an acquisition, as the classic take type names it; Empty when it names none.
  /// </summary>
  public enum SecondaryAcquisitionType
  {
    Empty,
    Anything,
    ExtraoralPanorama,
    ExtraoralCeph,
    ExtraoralSagital,
    Intraoral,
    Volume,
    Other
  }
}

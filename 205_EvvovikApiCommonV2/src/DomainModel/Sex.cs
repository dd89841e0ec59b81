namespace Evvovik.Api.Common.V2.DomainModel
{
  /// <summary>
  /// unknown is 0, so an unset Sex reads as unknown.
  /// </summary>
  public enum Sex
  {
    unknown,
    male,
    female
  }
}

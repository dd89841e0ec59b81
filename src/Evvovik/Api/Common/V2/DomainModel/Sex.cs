namespace Evvovik.Api.Common.V2.DomainModel
{
  /// <summary>
  /// Unknown is 0, so an unset Sex reads as Unknown.
  /// </summary>
  public enum Sex
  {
    Unknown,
    Male,
    Female
  }
}

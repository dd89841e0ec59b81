namespace Evvovik.Api.Planning.V4.Runtime.QueryService {
  /// <summary>
  /// Unknown is the first member and so the default value.
  /// </summary>
  public enum Sex {
    Unknown,
    Male,
    Female
  }
}

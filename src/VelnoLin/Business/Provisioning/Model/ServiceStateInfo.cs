namespace VelnoLin.Business.Provisioning.Model
{
  /// <summary>
  /// Specifies all service state an install location could have.
  /// </summary>
  public enum ServiceStateInfo
  {
    /// <summary>
    /// NotExisting is 0, so the default value means the service is absent.
    /// </summary>
    NotExisting   = 0,
    Started       = 1,
    NotStarted    = 2,
  }
}

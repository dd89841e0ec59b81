namespace WELVEZA.License
{
  /// <summary>
  /// CheckClientKey returns whether the client licence key passes the check.
  /// </summary>
  public interface IRegNoLicenseController
  {
    bool CheckClientKey();
  }
}

/*
 * Both methods build a new descriptor from the given one through its copy constructor and then
 * override only the credential fields. One switches to integrated Windows authentication; the
 * other switches to a SQL login as sa.
 */
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace Evvovik.Galdedor.PasswordTool.Extensions
{
  public static class DatabaseDescriptorExtensions
  {
    public static DatabaseDescriptor AsCurrentWindowsUser(this DatabaseDescriptor databaseDescriptor)
    {
      var descriptorAsCurrentWindowsUser = new DatabaseDescriptor(databaseDescriptor)
      {
        UseIntegratedSecurity = true,
        User = null,
        Password = null
      };

      return descriptorAsCurrentWindowsUser;
    }

    /// <summary>
    /// The supplied password is assigned as given; a null or empty value is not rejected here.
    /// </summary>
    public static DatabaseDescriptor AsSystemAdministrator(this DatabaseDescriptor databaseDescriptor, string saPassword)
    {
      return new DatabaseDescriptor(databaseDescriptor)
      {
        UseIntegratedSecurity = false,
        User = "sa",
        Password = saPassword
      };
    }

  }
}

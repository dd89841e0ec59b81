using System;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.TestEnviroment.Settings;

namespace VelnoLin.Infrastructure.Core.TestEnviroment.TestModules
{
  /// <summary>
  /// Defines base functionality for test modules
  /// </summary>
  public class TestModuleBase
  {
    /// <summary>
    /// Returns the name of the test module (org) in which the test is defined
    /// </summary>
    public static string ModuleName =>
      TestModuleSettings.Current.ModuleName;

    /// <summary>
    /// Gets the complete relative path to the test log folder
    /// </summary>
    public static string LogFolder =>
      TestModuleSettings.Current.LogFolder;

    /// <summary>
    /// Creates a resource name in the format ModuleName_ParameterName
    /// </summary>
    /// <returns>The name in the mandatory format including module name
    /// </returns>
    public static string GetFullNameFor(string name)
    {
      Assertion.NotNullOrWhiteSpace(name, () => name);

      // ModuleName is read from the current settings on every call, so names follow any change to
      // those settings.
      return string.Format("{0}_{1}",
                           ModuleName,
                           name);
    }

    /// <summary>
    /// Creates a resource name in the format ModuleName_ParameterName_version
    /// </summary>
    /// <param name="version">The current version to be attached</param>
    /// <returns>The name in the mandatory format including module name and version. In the format FinanceModule1_ParameterName_v1.0.
    /// </returns>
    public static string GetFullNameFor(string name,
                                        string version)
    {
      Assertion.NotNullOrWhiteSpace(name, () => name);

      // Version only has to be non-null, so an empty version still gets its separator, e.g.
      // "Mod_Res_".
      Assertion.NotNull(version, () => version);

      return string.Format("{0}_{1}_{2}", ModuleName, name, version);
    }

    /// <summary>
    /// Generates a fully-qualified resource name for a given package and resource name.
    /// </summary>
    /// <param name="packageName">The name of the package containing the resource.</param>
    /// <param name="name">The name of the resource.</param>
    /// <returns>A string representing the fully-qualified resource name in the format "{moduleName}_{packageName}_{name}".</returns>
    public static string GetFullNameInPackageFor(string packageName, string name)
    {
      // Package name only has to be non-null; an empty one gives a double underscore, e.g.
      // "Mod__Res".
      Assertion.NotNull(packageName, () => packageName);
      Assertion.NotNullOrWhiteSpace(name, () => name);

      return $"{ModuleName}_{packageName}_{name}";
    }

    /// <summary>
    /// Generates a fully-qualified resource name for a given package, resource name, and version.
    /// </summary>
    /// <param name="packageName">The name of the package containing the resource.</param>
    /// <param name="name">The name of the resource.</param>
    /// <param name="version">The version of the resource.</param>
    /// <returns>A string representing the fully-qualified resource name in the format "{moduleName}_{packageName}_{name}_{version}".</returns>
    public static string GetFullNameInPackageFor(string packageName, string name, string version)
    {
      Assertion.NotNull(packageName, () => packageName);
      Assertion.NotNullOrWhiteSpace(name, () => name);
      Assertion.NotNull(version, () => version);

      return $"{ModuleName}_{packageName}_{name}_{version}";
    }

    /// <summary>
    /// Will return the short name for a fully qualified test resource name
    /// </summary>
    /// <param name="name">The name to be shortened</param>
    /// <returns>The shortened resource name</returns>
    public static string GetShortNameFor(string name)
    {
      if (string.IsNullOrEmpty(name))
      {
        // Null and empty both map to an empty string rather than failing.
        return string.Empty;
      }

      // Splits only at the first underscore, so only the module prefix is removed, e.g.
      // "Mod_Res_v1.0" becomes "Res_v1.0".
      var splitName = name.Split(new[] { "_" }, 2, StringSplitOptions.None);

      // Split always returns at least one element, so this index is never negative. A name without
      // an underscore, including whitespace only, comes back unchanged.
      return splitName[splitName.Length - 1];
    }
  }
}

using System;
using System.Reflection;

namespace Metadata
{
  internal partial class MetadataHelper
  {
    /// <summary>
    /// Set once by the static constructor; token lookups below resolve only against this module.
    /// </summary>
    internal static ModuleHandle CurrentModuleHandle;

    internal static object Instance;

    /// <summary>
    /// A token is valid only for CurrentModuleHandle; a token from another module resolves wrongly
    /// or throws.
    /// </summary>
    internal static RuntimeTypeHandle GetTypeHandle(
      int token)
    {
      return MetadataHelper.CurrentModuleHandle.GetRuntimeTypeHandleFromMetadataToken(token);
    }

    internal static RuntimeFieldHandle GetFieldHandle(
      int token)
    {
      return MetadataHelper.CurrentModuleHandle.GetRuntimeFieldHandleFromMetadataToken(token);
    }

    static MetadataHelper()
    {
      // Module index 0 is the module whose tokens GetTypeHandle and GetFieldHandle resolve.
      MetadataHelper.CurrentModuleHandle = MetadataHelper.GetModuleHandle((object) MetadataHelper.GetTypeFromHandle(typeof (MetadataHelper).TypeHandle).Assembly.GetModules()[0]);
    }

    internal static bool IsInstanceNull()
    {
      return MetadataHelper.Instance == null;
    }

    internal static MetadataHelper GetInstance()
    {
      return (MetadataHelper) MetadataHelper.Instance;
    }

    internal static Type GetTypeFromHandle(
      RuntimeTypeHandle handle)
    {
      return Type.GetTypeFromHandle(handle);
    }

    internal static ModuleHandle GetModuleHandle(object module)
    {
      return ((Module) module).ModuleHandle;
    }
  }
}

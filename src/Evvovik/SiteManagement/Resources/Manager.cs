/*
 * Lazily creates one shared ResourceManager for the resources embedded in the assembly that
 * contains this class.
 */
using System.Reflection;
using System.Resources;

namespace Evvovik.SiteManagement.Resources
{
  public class Manager
  {
    static private ResourceManager _resourceManager;

    public static ResourceManager Instance
    {
      get
      {
        if (_resourceManager == null)
        {
          // The base name must match the embedded resource's full name, or later lookups throw
          // MissingManifestResourceException.
          _resourceManager = new ResourceManager( "Evvovik.SiteManagement.Resources.Properties.Resources",
                                                Assembly.GetExecutingAssembly() );
        }

        return _resourceManager;
      }
    }
  }
}

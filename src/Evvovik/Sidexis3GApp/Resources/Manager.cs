/*
 * Lazily builds one shared ResourceManager over this assembly's embedded Properties.Resources
 * table and returns it on every access.
 */
using System.Reflection;
using System.Resources;

namespace Evvovik.Sidexis3GApp.Resources
{
  public class Manager
  {
    public static ResourceManager Instance
    {
      get
      {
        if (_resourceManager == null)
          _resourceManager = new ResourceManager("Evvovik.Sidexis3GApp.Resources.Properties.Resources", Assembly.GetExecutingAssembly());

        return _resourceManager;
      }
    }

    private static ResourceManager _resourceManager;
  }
}

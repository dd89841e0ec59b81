/*
 * Lazily builds a single static ResourceManager over the resources of the class aliased
 * IVBResources, then returns that same instance on later reads.
 */
using IVBResources = Evvovik.ImportModule.Resources.Properties.Resources;

namespace Evvovik.ImportModule.Resources
{
    public class Manager
    {
        private static System.Resources.ResourceManager _resourceManager;

        public static System.Resources.ResourceManager Instance
        {
            get
            {
                if (_resourceManager == null)
                {
                    // The base name is the resource class's full type name, looked up in that
                    // class's own assembly.
                    _resourceManager = new System.Resources.ResourceManager(typeof(IVBResources).FullName, typeof(IVBResources).Assembly);
                }

                return _resourceManager;
            }
        }
    }
}

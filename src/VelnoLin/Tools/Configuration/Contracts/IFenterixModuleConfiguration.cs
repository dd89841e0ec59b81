/*
 * Returns a System.Configuration.Configuration object for a given module object.
 */
namespace VelnoLin.Tools.Configuration.Contracts
{
    public interface IFenterixModuleConfiguration
    {
        System.Configuration.Configuration ModuleConfiguration(object module);
    }
}

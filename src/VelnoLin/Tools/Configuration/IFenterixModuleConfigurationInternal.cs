/*
 * Adds registration of module configuration by type name and DLL path, and a presence check by
 * that name.
 */
using VelnoLin.Tools.Configuration.Contracts;

namespace VelnoLin.Tools.Configuration
{
    public interface IFenterixModuleConfigurationInternal : IFenterixModuleConfiguration
    {
        void InsertModuleConfiguration(string moduleTypeName, string dllPath);

        bool ContainsModuleConfiguration(string moduleTypeName);
    }
}

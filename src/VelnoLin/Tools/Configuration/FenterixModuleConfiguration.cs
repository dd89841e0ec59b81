/*
 * Maps module type names to a configuration file path and keeps one lazily opened Configuration
 * per entry. InsertModuleConfiguration registers an entry or points an existing one at a new path,
 * dropping any cached configuration. ModuleConfiguration looks the module up by its runtime type's
 * full name. If that fails, it falls back to an entry whose path equals the module's assembly
 * location. The file is opened on first request with ConfigurationManager.OpenExeConfiguration and
 * reused until the entry is re-inserted.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Reflection;
using VelnoLin.Tools.Configuration.Contracts;

namespace VelnoLin.Tools.Configuration
{
    public class FenterixModuleConfiguration : IFenterixModuleConfigurationInternal
    {
        private readonly Dictionary<string, FenterixConfigValue> _moduleConfigurations;

        public FenterixModuleConfiguration()
        {
            _moduleConfigurations = new Dictionary<string, FenterixConfigValue>();
        }

        public System.Configuration.Configuration ModuleConfiguration(object module)
        {
            // A hit by full type name skips the assembly-path search entirely.
            if (!_moduleConfigurations.TryGetValue(module.GetType().FullName, out var fenterixConfigValue))
            {
                foreach (var configValue in _moduleConfigurations.Values.Where(o => o.ConfigDllPath.Equals(module.GetType().Assembly.Location)))
                {
                    fenterixConfigValue = configValue;
                    // The matched entry object is stored under a second key, so later calls hit
                    // directly, and re-inserting a path under either key changes both.
                    _moduleConfigurations.Add(module.GetType().FullName, configValue);
                    break;
                }
            }

            // Null when neither the type name nor the assembly path matches any entry.
            if (fenterixConfigValue == null) return null;

            // Opened once per entry and cached, so repeated calls return the same instance.
            if (fenterixConfigValue.DllConfiguration == null)
                fenterixConfigValue.DllConfiguration = ConfigurationManager.OpenExeConfiguration(fenterixConfigValue.ConfigDllPath);

            return fenterixConfigValue.DllConfiguration;
        }

        public void InsertModuleConfiguration(string moduleTypeName, string dllPath)
        {
            if (!_moduleConfigurations.TryGetValue(moduleTypeName, out var fenterixConfigValue))
            {
                fenterixConfigValue = new FenterixConfigValue();
                _moduleConfigurations.Add(moduleTypeName, fenterixConfigValue);
            }
            fenterixConfigValue.ConfigDllPath = dllPath;
            // Clearing the cache makes the next ModuleConfiguration call reopen the file from the
            // new path.
            fenterixConfigValue.DllConfiguration = null;
        }

        public bool ContainsModuleConfiguration(string moduleTypeName) => _moduleConfigurations.ContainsKey(moduleTypeName);
            
        private class FenterixConfigValue
        {
            private string _configDllPath;
            private System.Configuration.Configuration _dllConfiguration;

            public string ConfigDllPath
            {
                get { return _configDllPath; }
                set
                {
                    _configDllPath = value;
                }
            }

            public System.Configuration.Configuration DllConfiguration
            {
                get { return _dllConfiguration; }
                set
                {
                    _dllConfiguration = value;
                }
            }
        }
    }
}

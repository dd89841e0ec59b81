/*
 * Declares string-valued configuration reads and writes, addressed either by a free-form key or by
 * a ConfigurationName member. Each getter also receives a default value from the caller.
 */
using System;

namespace VelnoLin.Tools.Configuration.Contracts
{
    public enum ConfigurationName
    {
        ApplicationDataPath, CommonApplicationDataPath,
    }

    public interface IConfigurationManager
    {
        String GetValueByKey(String key, String defaultValue);

        String GetValueByName(ConfigurationName name, String defaultValue);

        void SetValueByKey(String key, String value);

        void SetValueByName(ConfigurationName name, String value);
    }
}

/*
 * Holds a configuration file name together with a list of string key/value pairs, both set once in
 * the constructor and read through getters.
 */
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System.Collections.Generic;

    public class ConfigurationFileDescriptor
    {
        private readonly List<KeyValuePair<string, string>> _nodes;
        private readonly string _configurationFile;

        public ConfigurationFileDescriptor(string configurationFile, List<KeyValuePair<string, string>> nodes)
        {
            // The list is kept by reference, so changes the caller makes to it later show through
            // Nodes.
            _nodes = nodes;
            _configurationFile = configurationFile;
        }

        public List<KeyValuePair<string, string>> Nodes
        {
            get { return _nodes; }
        }

        public string ConfigurationFile
        {
            get { return _configurationFile; }
        }
    }
}

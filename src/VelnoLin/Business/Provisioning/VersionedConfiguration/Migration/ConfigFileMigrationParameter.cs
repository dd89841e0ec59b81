/*
 * Name and value handed to a migration rule's stylesheet as a parameter.
 */
namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Migration
{
    public class ConfigFileMigrationParameter
    {
        public string ParameterIdentifier { get; set; }
        public string ParameterValue { get; set; }
    }
}

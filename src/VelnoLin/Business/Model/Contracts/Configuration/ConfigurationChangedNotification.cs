/*
 * Carries the identifier of a configuration type that changed; the value is fixed once at
 * construction.
 */
namespace VelnoLin.Business.Model.Contracts.Configuration
{
    public class ConfigurationChangedNotification
    {
        public ConfigurationChangedNotification(string typeIdentifier)
        {
            TypeIdentifier = typeIdentifier;
        }

        public string TypeIdentifier { get; private set; }
    }
}

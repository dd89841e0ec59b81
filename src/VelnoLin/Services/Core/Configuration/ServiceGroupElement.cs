/*
 * Describes one service group entry with its required name and baseUrl attributes.
 */
using System.Configuration;

namespace VelnoLin.Services.Core.Configuration
{
    internal class ServiceGroupElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true)]
        public string Name
        {
            get
            {
                // Any exception while reading the attribute yields null instead of propagating, so
                // callers can receive null for Name.
                try
                {
                    return (string)this["name"];
                } catch
                {
                    return null;
                }
            }
        }

        [ConfigurationProperty("baseUrl", IsRequired = true)]
        public string BaseUrl
        {
            get
            {
                // Same null-on-failure rule as Name.
                try
                {
                    return (string)this["baseUrl"];
                }
                catch
                {
                    return null;
                }
            }
        }
    }
}

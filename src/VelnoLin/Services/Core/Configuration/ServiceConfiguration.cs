/*
 * Reads the serviceConfiguration section from the application configuration and caches it in a
 * static field, so every caller of GetInstance shares one object. The private
 * ServiceGroupsInternal property reads the raw serviceGroups collection, ServiceGroups copies it
 * into a fresh List on each access, and GetGroup searches that copy by exact, case-sensitive name.
 */
using System.Collections.Generic;
using System.Configuration;

namespace VelnoLin.Services.Core.Configuration
{
  internal class ServiceConfiguration : ConfigurationSection
    {
        private static readonly object _lock = new object();
        private static ServiceConfiguration _serviceConfiguration;

        private ServiceConfiguration() { }

        public static ServiceConfiguration GetInstance()
        {
            // The outer check skips the lock once a section is cached; the inner check stops a
            // second waiting thread from reading the section again.
            if (_serviceConfiguration == null)
            {
                lock (_lock)
                {
                    if (_serviceConfiguration == null)
                    {
                        // If the section is absent this stays null, and the next call reads it
                        // again.
                        _serviceConfiguration = (ServiceConfiguration)ConfigurationManager.GetSection("serviceConfiguration");
                    }
                }
            }

            return _serviceConfiguration;
        }

        [ConfigurationProperty("serviceGroups")]
        private ServiceGroupCollection ServiceGroupsInternal
        {
            get
            {
                // A null collection is replaced by an empty one, so ServiceGroups returns an empty
                // list rather than failing.
                return (ServiceGroupCollection)base["serviceGroups"] ?? new ServiceGroupCollection();
            }
        }

        public List<ServiceGroupElement> ServiceGroups
        {
            get
            {
                var serviceGroupsList = new List<ServiceGroupElement>();

                for (var i = 0; i < ServiceGroupsInternal.Count; i++)
                {
                    serviceGroupsList.Add(ServiceGroupsInternal[i]);
                }

                return serviceGroupsList;
            }
        }

        public ServiceGroupElement GetGroup(string name)
        {
            ServiceGroupElement serviceGroupElement = ServiceGroups.Find(serviceGroup => serviceGroup.Name == name);

            if (serviceGroupElement == null)
            {
                // An unknown name is an error here rather than a null result.
                throw new ConfigurationErrorsException("The service group name '" + name + "' was missing in the serviceConfiguration section.");
            }

            return serviceGroupElement;
        }
    }
}

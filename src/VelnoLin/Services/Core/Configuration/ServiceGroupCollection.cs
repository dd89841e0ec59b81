/*
 * Holds the service group entries of the configuration section, creating a ServiceGroupElement for
 * each child element and keying entries by their Name.
 */
using System.Configuration;

namespace VelnoLin.Services.Core.Configuration
{
    internal class ServiceGroupCollection : ConfigurationElementCollection
    {

        public ServiceGroupElement this[int index]
        {
            get
            {
                return BaseGet(index) as ServiceGroupElement;
            }
            set
            {
                // Setting an occupied index removes the old element first, so the new one takes
                // its position instead of shifting it along.
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }

                BaseAdd(index, value);
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new ServiceGroupElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((ServiceGroupElement)element).Name;
        }

    }
}

using VelnoLin.Data.Dto.Base;
using System;
using System.Linq;

namespace VelnoLin.Data.Management.NHibernate
{
    /// <summary>
    /// Helper class for NHibernate listeners.
    /// </summary>
    public class ListenerHelper
    {
        /// <summary>
        /// Returns a descriptor for an event entity.
        /// </summary>
        /// <param name="eventEntityRaw">event entity obtained from invoking 'Entity' on one of the NH Listener
        /// event arguments.</param>
        /// <returns>Descriptor holding type, Guid and key of the DTO, or null if the entity is not a DTO.</returns>
        public static EntityDescriptor GetDtoTypeFromEventEntity(object eventEntityRaw)
        {
            // eventEntityRaw must not be null, because GetType would throw.
            var type = eventEntityRaw.GetType();

            // A DtoStandardBase entity supplies both Guid and Key, while a DtoBase entity supplies
            // only Key.
            if (eventEntityRaw is DtoStandardBase stdBaseType)
            {
                var descriptor = new EntityDescriptor()
                {
                    Guid = stdBaseType.Guid,
                    Key = stdBaseType.Key
                };

                // The runtime type is recorded, so a derived class is reported as itself rather
                // than as its base. The tag is that type's short name.
                descriptor.Type = type;
                descriptor.Tag = type.Name;

                return descriptor;
            }
            else if (eventEntityRaw is DtoBase baseType)
            {
                var descriptor = new EntityDescriptor()
                {
                    Guid = null,
                    Key = baseType.Key
                };

                descriptor.Type = type;
                descriptor.Tag = type.Name;

                return descriptor;
            }

            // Entities of neither kind yield null, and the listeners then raise no notification
            // for them.
            return null;
        }
    }
}

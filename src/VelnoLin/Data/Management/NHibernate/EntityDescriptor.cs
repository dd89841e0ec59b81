/*
 * Describes a persisted entity by its type, tag, optional Guid and optional key, for change
 * notifications.
 */
using System;

namespace VelnoLin.Data.Management.NHibernate
{
    public class EntityDescriptor
    {
        public Guid? Guid { get; set; }

        public int? Key { get; set; }

        public Type Type { get; set; }

        public string Tag { get; set; }
        public override string ToString()
        {
            // A missing Guid prints as Guid.Empty and a missing key as -1.
            return $"{Type.Name} / {Tag} with Guid {Guid ?? System.Guid.Empty} / Key {Key ?? -1}";
        }
    }
}

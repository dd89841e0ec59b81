/*
 * NHibernate type persisting ReferencedType values as their member names in a string column,
 * parsed back by name on load.
 */
using System;
using FluentNHibernate.Data;
using FluentNHibernate.Mapping;
using NHibernate.Type;
using VelnoLin.Data.Management.NHibernate.Mappings;
using VelnoLin.Tools;

namespace VelnoLin.Data.Management.NHibernate.Types
{
    [Serializable]
    class MetaDataReferencedStringType : EnumStringType
    {
        public MetaDataReferencedStringType() : base(typeof(ReferencedType))
        {
        }
    }                   
}

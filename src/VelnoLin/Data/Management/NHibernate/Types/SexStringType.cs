/*
 * Stores Sex values by member name as text; adding members is harmless, renaming one breaks old
 * rows.
 */
using System;
using FluentNHibernate.Data;
using FluentNHibernate.Mapping;
using NHibernate.Type;
using VelnoLin.Tools;
using VelnoLin.Data.Management.NHibernate.Mappings;

namespace VelnoLin.Data.Management.NHibernate.Types
{
    [Serializable]
    class SexStringType : EnumStringType
    {
        public SexStringType() : base(typeof(Sex))
        {
        }
    }                   
}

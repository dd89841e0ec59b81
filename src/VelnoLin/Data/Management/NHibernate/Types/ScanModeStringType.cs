/*
 * Stores ScanMode values by member name instead of number, so reordering members leaves saved rows
 * readable.
 */
using System;
using FluentNHibernate.Data;
using FluentNHibernate.Mapping;
using NHibernate.Type;
using VelnoLin.Tools.Order;
using VelnoLin.Data.Management.NHibernate.Mappings;

namespace VelnoLin.Data.Management.NHibernate.Types
{
    [Serializable]
    class ScanModeStringType : EnumStringType
    {
        public ScanModeStringType() : base(typeof(ScanMode))
        {
        }
    }                   
}

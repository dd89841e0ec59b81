/*
 * Persists OrderExecutionMode values as member names in text, so renaming a member breaks reading
 * rows saved under the old name.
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
    class OrderExecutionModeStringType : EnumStringType
    {
        public OrderExecutionModeStringType() : base(typeof(OrderExecutionMode))
        {
        }
    }                   
}

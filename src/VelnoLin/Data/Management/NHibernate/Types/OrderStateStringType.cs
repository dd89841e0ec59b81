/*
 * Persists OrderState values as their member names in a string column and parses them back by name
 * when loading.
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
    class OrderStateStringType : EnumStringType
    {
        public OrderStateStringType() : base(typeof(OrderState))
        {
        }
    }                   
}

/*
 * A FluentNHibernate property convention that maps DateTime properties to the NHibernate custom
 * type "Timestamp"; Accept selects the properties and Apply changes only those selected.
 */
using FluentNHibernate.Conventions;
using FluentNHibernate.Conventions.AcceptanceCriteria;
using FluentNHibernate.Conventions.Inspections;
using FluentNHibernate.Conventions.Instances;
using System;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    /// <summary>
    /// Maps DateTime properties to the Timestamp type
    /// </summary>
    public class TimestampTypeConvention : IPropertyConvention, IPropertyConventionAcceptance
    {
        #region IConventionAcceptance<IPropertyInspector> Members

        public void Accept(IAcceptanceCriteria<IPropertyInspector> criteria)
        {
            // Only properties whose type is exactly DateTime pass this check.
            criteria.Expect(x => x.Type == typeof(DateTime));
        }

        #endregion IConventionAcceptance<IPropertyInspector> Members

        #region IConvention<IPropertyInspector,IPropertyInstance> Members

        public void Apply(IPropertyInstance instance)
        {
            // The type is given by name, so NHibernate resolves it when the mapping is built.
            instance.CustomType("Timestamp");
        }

        #endregion IConvention<IPropertyInspector,IPropertyInstance> Members
    }
}

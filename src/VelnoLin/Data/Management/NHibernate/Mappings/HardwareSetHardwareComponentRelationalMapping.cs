/*
 * Maps each row of the HardwareSetHardwareComponent link table as its own entity, identified by
 * the pair of set and component ids, with no other columns.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    public class HardwareSetHardwareComponentRelationalMapping : ClassMap<HardwareSetHardwareComponentRelationshipDto>
    {
        public HardwareSetHardwareComponentRelationalMapping()
        {
            Table("HardwareSetHardwareComponent");
            CompositeId()
                .KeyProperty(x => x.HardwareSetId)
                .KeyProperty(x => x.HardwareComponentId);
        }
    }
}

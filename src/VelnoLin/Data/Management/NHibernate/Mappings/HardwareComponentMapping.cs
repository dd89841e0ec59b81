/*
 * Maps HardwareComponentDto onto FenterixHardwareComponent and exposes, through the
 * HardwareSetHardwareComponent link table, the hardware sets each component belongs to.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    public class HardwareComponentMapping : ClassMap<HardwareComponentDto>
    {
        public HardwareComponentMapping()
        {
            Table("FenterixHardwareComponent");

            Id(x => x.Key)
                .Column("HardwareComponentId")
                .Default("0")
                .GeneratedBy
                .Native();

            Map(x => x.Guid);
            Map(x => x.Name);
            Map(x => x.SerialNumber);
            // Widened past the default 255 characters.
            Map(x => x.ComponentType)
                .Length(350);
            Map(x => x.IsDeleted)
                .Not.Nullable();
            Map(x => x.IsActive)
                .Not.Nullable();
            Map(x => x.DeletionDate)
                .Nullable();

            // Inverse, so HardwareSetMapping's Components collection owns the link rows; adding or
            // removing sets only here is never written to the database.
            HasManyToMany(x => x.HardwareSets)
                .Table("HardwareSetHardwareComponent")
                .ParentKeyColumn("HardwareComponentId")
                .ChildKeyColumn("HardwareSetId")
                .Inverse();
        }
    }
}

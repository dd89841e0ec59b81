/*
 * Maps HardwareComponentSlimDto onto the same table and key as HardwareComponentMapping but with
 * scalar columns only, so loading it issues no query against the link table.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    /// <summary>
    /// Slim view of FenterixHardwareComponent without its hardware sets; keep column definitions
    /// identical to HardwareComponentMapping.
    /// </summary>
    public class HardwareComponentSlimMapping : ClassMap<HardwareComponentSlimDto>
    {
        public HardwareComponentSlimMapping()
        {
            // Same table as HardwareComponentMapping, so a row saved through either map can be
            // read through the other.
            Table("FenterixHardwareComponent");

            Id(x => x.Key)
                .Column("HardwareComponentId")
                .Default("0")
                .GeneratedBy
                .Native();

            Map(x => x.Guid);
            Map(x => x.Name);
            Map(x => x.SerialNumber);
            Map(x => x.ComponentType)
                .Length(350);
            Map(x => x.IsDeleted)
                .Not.Nullable();
            Map(x => x.IsActive)
                .Not.Nullable();
            Map(x => x.DeletionDate)
                .Nullable();
        }
    }
}

/*
 * Maps HardwareSetSlimDto onto FenterixHardwareSet with the same key and scalar columns as
 * HardwareSetMapping but without device, component or quality check associations.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    /// <summary>
    /// Slim view of FenterixHardwareSet exposing DeviceId as a plain value instead of a device
    /// reference.
    /// </summary>
    public class HardwareSetSlimMapping : ClassMap<HardwareSetSlimDto>
    {
        public HardwareSetSlimMapping()
        {
            Table("FenterixHardwareSet");

            Id(x => x.Key)
                .Column("HardwareSetId")
                .Default("0")
                .GeneratedBy
                .Native();

            Map(x => x.Guid);
            Map(x => x.Name);
            Map(x => x.IsDeleted)
                .Not.Nullable();
            Map(x => x.IsActive)
                .Not.Nullable();
            Map(x => x.DeletionDate)
                .Nullable();
            Map(x => x.HardwareSetType)
                .Nullable();
            Map(x => x.HardwareSetUId)
                .Not.Nullable();
            // Raw foreign key read as a value, so no device row is loaded; null when the set has
            // no device.
            Map(x => x.DeviceId)
                .Nullable();
        }
    }
}

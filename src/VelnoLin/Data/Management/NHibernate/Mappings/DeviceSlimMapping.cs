using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    /// <summary>
    /// Read-only-style view of the FenterixDevice table without the hardware set collection; it must
    /// stay column-compatible with DeviceMapping, which maps the same table.
    /// </summary>
    public class DeviceSlimMapping : ClassMap<DeviceSlimDto>
    {
        public DeviceSlimMapping()
        {
            Table("FenterixDevice");

            // Native lets the database assign DeviceId; the default of 0 marks an unsaved row.
            Id(x => x.Key)
                .Column("DeviceId")
                .Default("0")
                .GeneratedBy
                .Native();

            Map(x => x.Guid);
            Map(x => x.DeviceUid);
            Map(x => x.DeviceType);
            Map(x => x.IsDeleted)
                .Not.Nullable();
            Map(x => x.IsActive)
                .Not.Nullable();
            Map(x => x.DeletionDate)
                .Nullable();
            Map(x => x.Name)
                .Nullable();
            Map(x => x.Location)
                .Nullable();
        }
    }
}

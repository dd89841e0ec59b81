/*
 * Maps DeviceDto onto FenterixDevice with a natively generated DeviceId key, scalar columns named
 * after their properties, and a HardwareSets collection.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    /// <summary>
    /// Full device mapping on FenterixDevice; shares every scalar column with DeviceSlimMapping, so
    /// column changes must be made in both.
    /// </summary>
    public class DeviceMapping : ClassMap<DeviceDto>
    {
        public DeviceMapping()
        {
            Table("FenterixDevice");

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

            // Not inverse, so the device also writes DeviceId on its hardware set rows, the same
            // column HardwareSetMapping uses for its Device reference; Cascade.All saves and
            // deletes sets along with the device.
            HasMany(x => x.HardwareSets)
                .KeyColumn("DeviceId")
                .Cascade.All()
                .Fetch.Select();
        }
    }
}

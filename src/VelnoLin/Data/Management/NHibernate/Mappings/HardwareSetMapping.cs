/*
 * Maps HardwareSetDto onto FenterixHardwareSet, linking it to one device through DeviceId, to
 * components through the HardwareSetHardwareComponent table, and to quality checks whose rows
 * carry HardwareSetId.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    public class HardwareSetMapping : ClassMap<HardwareSetDto>
    {
        public HardwareSetMapping()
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

            // Fetch.Join loads the device in the same query as the set; Cascade.SaveUpdate saves a
            // new or changed device whenever the set is saved.
            References(x => x.Device, "DeviceId")
                .Cascade.SaveUpdate()
                .Fetch.Join();

            // Owning side of the link table; Cascade.SaveUpdate also saves the component rows
            // themselves, while deleting a set removes only its links.
            HasManyToMany(x => x.Components)
                .Table("HardwareSetHardwareComponent")
                .ParentKeyColumn("HardwareSetId")
                .ChildKeyColumn("HardwareComponentId")
                .Cascade.SaveUpdate();

            // Cascade.All saves and deletes quality checks together with their set; they are
            // loaded by a separate select.
            HasMany(x => x.QualityChecks)
                .KeyColumn("HardwareSetId")
                .Cascade.All()
                .Fetch.Select();
        }
    }
}

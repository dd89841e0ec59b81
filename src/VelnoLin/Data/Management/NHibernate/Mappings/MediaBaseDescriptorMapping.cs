/*
 * Maps MediaBaseDescriptorDto onto MediaBaseDescriptor, storing its category and classification
 * enums as text through the custom string types, and owning a collection of per-culture
 * localizations.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.NHibernate.Types;


namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    public class MediaBaseDescriptorMapping : ClassMap<MediaBaseDescriptorDto>
    {
        public MediaBaseDescriptorMapping()
        {
            Table("MediaBaseDescriptor");

            Id(x => x.Key)
                .Column("MediaBaseDescriptorId")
                .Default("0")
                .GeneratedBy.Native();
            // Stored as the enum member name, so renaming a MediaCategory member makes existing
            // rows fail to load.
            Map(x => x.Category)
                .Column("MediaCategory")
                .CustomType<MediaCategoryStringType>()
                .Insert()
                .Update()
                .Not.Nullable();
            Map(x => x.ClassicTakeType)
                .Length(128);
            Map(x => x.Classification)
                .CustomType<MediaClassificationStringType>()
                .Insert()
                .Update()
                .Length(128);
            Map(x => x.IconPath)
                .Column("IconUri");
            Map(x => x.IsDisplayable)
                .Not.Nullable();
            Map(x => x.IsXRay)
                .Not.Nullable();
            // Unique() adds a unique constraint in generated schema, so no two descriptors can
            // share a logical name.
            Map(x => x.LogicalName)
                .Unique()
                .Not.Nullable();
            Map(x => x.IsDeleted)
                .Not.Nullable();
            Map(x => x.DeletionDate)
                .Nullable();

            Map(x => x.DefaultAnatomicRegions)
                .Insert()
                .Update();

            // Inverse with AllDeleteOrphan: each localization must have MediaDescriptor set for
            // its key to be written, and removing one from the collection deletes its row.
            HasMany(x => x.Localizations)
                .KeyColumn("MediaDescriptorId")
                .Inverse()
                .Cascade.AllDeleteOrphan();
        }
    }
}

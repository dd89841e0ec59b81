/*
 * Maps MediaBaseDescriptorLocalizationDto onto MediaBaseDescriptorLocalization: per-culture short
 * and verbose names belonging to one media descriptor.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    public class MediaBaseDescriptorLocalizationMapping : ClassMap<MediaBaseDescriptorLocalizationDto>
    {
        public MediaBaseDescriptorLocalizationMapping()
        {
            Table("MediaBaseDescriptorLocalization");

            Id(x => x.Key)
                .Column("Id")
                .Default("0")
                .GeneratedBy.Native();
            // Required many-to-one on MediaDescriptorId; this side writes the column because the
            // descriptor's Localizations collection is inverse.
            References(x => x.MediaDescriptor, "MediaDescriptorId")
                .Not.Nullable();
            // Culture codes up to 10 characters.
            Map(x => x.CultureCode)
                .Length(10);
            Map(x => x.ShortName);
            Map(x => x.VerboseName);
            Map(x => x.IsDeleted)
                .Not.Nullable();
            Map(x => x.DeletionDate)
                .Nullable();
        }
    }
}

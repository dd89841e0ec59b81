/*
 * Maps each row of the MediaBaseQualityCheck link table as an entity whose identity is the pair of
 * quality check and media ids, with no other columns.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    public class MediaBaseQualityCheckRelationshipMapping : ClassMap<MediaBaseQualityCheckRelationshipDto>
    {
        public MediaBaseQualityCheckRelationshipMapping()
        {
            Table("MediaBaseQualityCheck");
            CompositeId()
                .KeyProperty(x => x.QualityCheckId)
                .KeyProperty(x => x.MediaBaseId);
        }
    }
}

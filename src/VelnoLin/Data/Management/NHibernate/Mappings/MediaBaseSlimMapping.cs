/*
 * Maps MediaBaseSlimDto onto the same MediaBase table and MediaBaseId key as MediaBaseMapping,
 * reading only guid, root flag, name, creation date and deletion flag, with no descriptor join.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.NHibernate.Types;
using VelnoLin.Tools.Order;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    public class MediaBaseSlimMapping : ClassMap<MediaBaseSlimDto>
    {
        public MediaBaseSlimMapping()
        {
            Table("MediaBase");

            Id(x => x.Key)
                .Column("MediaBaseId")
                .Default("0")
                .GeneratedBy.Native();

            Map(x => x.Guid)
                .Not.Nullable();
            Map(x => x.RootNode)
                .Not.Nullable();
            Map(x => x.Name)
                .Length(300);
            Map(x => x.CreationTimeStamp)
                .Column("CreationDate")
                .Not.Nullable();
            Map(x => x.IsDeleted)
                .Not.Nullable();
        }
    }
}

using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    ///<summary>
    ///The mapping for <see cref="MediaFrame"/>.
    ///</summary>
    public class MediaFrameMapping : ClassMap<MediaFrameDto>
    {
        ///<summary>
        ///Initializes a new instance of the <see cref="MediaFrameMapping"/> class.
        ///</summary>
        public MediaFrameMapping()
        {
            // Deleting a frame only sets IsDeleted and DeletionDate, so the row stays in this
            // table.
            Table("MediaFrame");
                       
            Id(x => x.Key)
            .Column("MediaFrameId")
            .Default("0")
            .GeneratedBy.Native();

            Map(x => x.Guid);  
            Map(x => x.Title).Length(300);  
            Map(x => x.FrameTypeQualifiedName).Length(1000);  
            // The frame may have no media base, so the column allows null.
            Map(x => x.MediaBaseGuid).Nullable();  
            Map(x => x.IsDeleted)      .Not.Nullable();  
            Map(x => x.DeletionDate).Nullable(); 
            // Read only here: MediaWorkspaceMapping's HasMany writes this key column.
            Map(x => x.MediaWorkspaceId).Nullable().Not.Insert().Not.Update();
        }    
    }
}

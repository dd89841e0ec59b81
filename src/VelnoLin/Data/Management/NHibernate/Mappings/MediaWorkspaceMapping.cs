/*
 * Maps the workspace DTO onto the MediaWorkspace table, the level between sessions and frames:
 * MediaSessionMapping links rows here by MediaSessionId, and this map owns the frames below.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    ///<summary>
    ///The mapping for <see cref="MediaWorkspace"/>.
    ///</summary>
    public class MediaWorkspaceMapping : ClassMap<MediaWorkspaceDto>
    {
        ///<summary>
        ///Initializes a new instance of the <see cref="MediaWorkspaceMapping"/> class.
        ///</summary>
        public MediaWorkspaceMapping()
        {
            Table("MediaWorkspace");
                       
            Id(x => x.Key)
            .Column("MediaWorkspaceId")
            .Default("0")
            .GeneratedBy.Native();

            Map(x => x.Guid);  
            Map(x => x.Title).Length(300);  
            Map(x => x.CreationTimeStamp);  
            Map(x => x.LastModified);  
            Map(x => x.WorkspaceType)      .Not.Nullable();  
            Map(x => x.IsDeleted)      .Not.Nullable();  
            Map(x => x.DeletionDate).Nullable(); 
            // MediaFrameMapping maps MediaWorkspaceId as read only, so this collection is what
            // writes each frame's key; AllDeleteOrphan also deletes frames removed from the list.
            HasMany(x => x.MediaFrameDtos).KeyColumn("MediaWorkspaceId").Cascade.AllDeleteOrphan().Fetch.Select();         
        }    
    }
}

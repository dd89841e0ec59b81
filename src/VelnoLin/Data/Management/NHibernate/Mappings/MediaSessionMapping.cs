/*
 * Maps the session DTO onto the MediaSession table, with a database-generated key and soft-delete
 * columns. It also owns the session's workspaces through a one-to-many collection, stored as
 * MediaWorkspace rows that point back by MediaSessionId.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    ///<summary>
    ///The mapping for <see cref="MediaSession"/>.
    ///</summary>
    public class MediaSessionMapping : ClassMap<MediaSessionDto>
    {
        ///<summary>
        ///Initializes a new instance of the <see cref="MediaSessionMapping"/> class.
        ///</summary>
        public MediaSessionMapping()
        {
            Table("MediaSession");
                       
            Id(x => x.Key)
            .Column("MediaSessionId")
            .Default("0")
            .GeneratedBy.Native();

            Map(x => x.Guid)      .Not.Nullable();  
            Map(x => x.Title)        .Length(350)      .Nullable();  
            Map(x => x.PatientGuid) .Nullable();  
            Map(x => x.PreviewFile);  
            Map(x => x.CreationTimeStamp);  
            Map(x => x.LastModified);  
            Map(x => x.RecentListDate);  
            Map(x => x.IsDeleted)      .Not.Nullable();  
            Map(x => x.DeletionDate).Nullable(); 
            Map(x => x.CurrentMediaWorkspaceGuid) .Nullable();  
            // AllDeleteOrphan saves and deletes workspaces with their session, and deletes a
            // workspace dropped from this list; Fetch.Select loads the list by a separate query.
            HasMany(x => x.MediaWorkspaceDtos).KeyColumn("MediaSessionId").Cascade.AllDeleteOrphan().Fetch.Select();         
        }    
    }
}

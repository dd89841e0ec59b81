using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    ///<summary>
    ///The mapping for <see cref="Role"/>.
    ///</summary>
    public class RoleMapping : ClassMap<RoleDto>
    {
        ///<summary>
        ///Initializes a new instance of the <see cref="RoleMapping"/> class.
        ///</summary>
        public RoleMapping()
        {
            // Links from users are held in FenterixUserRole by RoleId.
            Table("Role");
                       
            Id(x => x.Key)
                .Column("RoleId")          
                .Default("0")
                .GeneratedBy.Native();

            Map(x => x.Guid);  
            Map(x => x.RoleName);  
            Map(x => x.IsDeleted).Not.Nullable();
            Map(x => x.DeletionDate).Nullable();
            // IsVisible is required. Roles, like users, are soft-deleted.
            Map(x => x.IsVisible).Not.Nullable();
        }    
    }
}

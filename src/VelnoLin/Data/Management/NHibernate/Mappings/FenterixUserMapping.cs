using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    ///<summary>
    ///The mapping for <see cref="User"/>.
    ///</summary>
    public class FenterixUserMapping : ClassMap<UserDto>
    {
        ///<summary>
        ///Initializes a new instance of the <see cref="FenterixUserMapping"/> class.
        ///</summary>
        public FenterixUserMapping()
        {
            // The table is named FenterixUser instead of User, which would clash with the SQL keyword.
            Table("FenterixUser");
                       
            Id(x => x.Key)
                .Default("0")
                .Column("UserId")
                .GeneratedBy.Native();

            Map(x => x.Guid)      .Not.Nullable();
            Map(x => x.Degree)        .Length(50);  
            Map(x => x.FirstName)        .Length(128);  
            Map(x => x.LastName)        .Length(128);  
            Map(x => x.IsActive);  
            Map(x => x.IsDeleted).Not.Nullable();
            Map(x => x.DeletionDate).Nullable();
            // Password allows up to 254 characters.
            Map(x => x.Password)        .Length(254);
            Map(x => x.IsVisible).Not.Nullable();
             
            // Roles are linked through the FenterixUserRole join table, keyed by UserId and RoleId. No
            // cascade is set, so saving a user does not save its roles.
            HasManyToMany(x => x.Roles)
               .Table("FenterixUserRole")
               .ParentKeyColumn("UserId")
               .ChildKeyColumn("RoleId");            
        }    
    }
}

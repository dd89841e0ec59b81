using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    ///<summary>
    ///The mapping for <see cref="QualityCheckStandard"/>.
    ///</summary>
    public class QualityCheckStandardMapping : ClassMap<QualityCheckStandardDto>
    {
        ///<summary>
        ///Initializes a new instance of the <see cref="QualityCheckStandardMapping"/> class.
        ///</summary>
        public QualityCheckStandardMapping()
        {
            // Standards are soft-deleted with IsDeleted. IsActive is a separate flag.
            Table("FenterixQualityCheckStandard");

            Id(x => x.Key)
                .Column("StandardId")
                .Default("0")   
                .GeneratedBy.Native();

            Map(x => x.Guid) .Not.Nullable();
            // Name is required, and no length is set here.
            Map(x => x.Name) .Not.Nullable();
            Map(x => x.IsActive) .Not.Nullable();
            Map(x => x.IsDeleted).Not.Nullable();
            Map(x => x.DeletionDate).Nullable();
        }    
    }
}

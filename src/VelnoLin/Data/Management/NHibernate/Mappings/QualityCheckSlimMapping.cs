/*
 * Maps the same FenterixQualityCheck table as QualityCheckMapping to a flat DTO with no references
 * or collections, so loading it reads only this table.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    ///<summary>
    ///The mapping for <see cref="QualityCheckSlim"/>.
    ///</summary>
    public class QualityCheckSlimMapping : ClassMap<QualityCheckSlimDto>
    {
        ///<summary>
        ///Initializes a new instance of the <see cref="QualityCheckSlimMapping"/> class.
        ///</summary>
        public QualityCheckSlimMapping()
        {
            Table("FenterixQualityCheck");
                       
            Id(x => x.Key)
            .Column("QualityCheckId")
            .Default("0")
            .GeneratedBy.Native();

            Map(x => x.Guid);  
            Map(x => x.CreationDate).Not.Nullable();
            Map(x => x.Description).Not.Nullable();
            Map(x => x.IsDeleted).Not.Nullable();
            Map(x => x.DeletionDate).Nullable();
            Map(x => x.Interval).Nullable();
            Map(x => x.Comment).Nullable();
            // These three hold the raw key columns that QualityCheckMapping turns into the
            // HardwareSet, Parent and Standard references; a null means no link.
            Map(x => x.HardwareSetId).Nullable();
            Map(x => x.AcceptanceQualityCheckId).Nullable();
            Map(x => x.StandardId).Nullable();
         }    
    }
}

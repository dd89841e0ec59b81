/*
 * Maps the full quality check onto FenterixQualityCheck, with hardware set, standard and
 * acceptance parent as references and media through a join table. QualityCheckSlimMapping reads
 * the same table with these keys as plain values.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    ///<summary>
    ///The mapping for <see cref="QualityCheck"/>.
    ///</summary>
    public class QualityCheckMapping : ClassMap<QualityCheckDto>
    {
        ///<summary>
        ///Initializes a new instance of the <see cref="QualityCheckMapping"/> class.
        ///</summary>
        public QualityCheckMapping()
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

            // SaveUpdate saves a new or changed hardware set with the check; Fetch.Join loads it
            // in the same query.
            References(x => x.HardwareSet, "HardwareSetId").Cascade.SaveUpdate().Fetch.Join();
            HasManyToMany(x => x.Media).Table("MediaBaseQualityCheck").Cascade.All().ParentKeyColumn("QualityCheckId").ChildKeyColumn("MediaBaseId");

            References(x => x.Parent).Column("AcceptanceQualityCheckId");
            // Children are found by the same column Parent is stored in; with no cascade, each
            // child check is saved on its own.
            HasMany(x => x.Children).KeyColumn("AcceptanceQualityCheckId").Cascade.None();

            // With no cascade, the standard is not saved along with the check.
            References(x => x.Standard, "StandardId").Cascade.None().Fetch.Join();
        }    
    }
}

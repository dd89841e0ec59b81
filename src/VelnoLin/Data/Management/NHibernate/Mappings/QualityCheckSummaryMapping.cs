/*
 * Reads quality checks from the FenterixQualityCheckSummaryView view, which gives each check's
 * hardware set, device and standard details on one row beside its own fields, with its media
 * loaded through a join table. The key is taken as the view gives it, with no generator.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    ///<summary>
    ///The mapping for <see cref="QualityCheckSummary"/>.
    ///</summary>
    public class QualityCheckSummaryMapping : ClassMap<QualityCheckSummaryDto>
    {
        ///<summary>
        ///Initializes a new instance of the <see cref="QualityCheckSummaryMapping"/> class.
        ///</summary>
        public QualityCheckSummaryMapping()
        {
            Table("FenterixQualityCheckSummaryView");

            // ReadOnly makes the entity immutable, so NHibernate issues no updates for changes
            // made to loaded summaries.
            ReadOnly();
                       
            // QualityCheckId matches the key in FenterixQualityCheck, so one summary row matches one
            // check.
            Id(dto => dto.Key)
                .Column("QualityCheckId");

            Map(dto => dto.Guid).Not.Nullable();
            Map(dto => dto.CreationDate).Not.Nullable();
            Map(dto => dto.Description).Not.Nullable().Length(2048);
            Map(dto => dto.IsDeleted).Not.Nullable();
            Map(dto => dto.Interval).Nullable();
            // The view's AcceptanceQualityCheckGuid column is read into AcceptanceTestGuid.
            Map(dto => dto.AcceptanceTestGuid).Column("AcceptanceQualityCheckGuid").Nullable();
            Map(dto => dto.IsAcceptance).Not.Nullable();
            Map(dto => dto.Comment).Nullable().Length(2048);
            Map(dto => dto.HardwareSetGuid).Nullable();
            Map(dto => dto.HardwareSetName).Nullable().Length(500);
            Map(dto => dto.DeviceGuid).Nullable();
            Map(dto => dto.HardwareSetType).Nullable();
            Map(dto => dto.DeviceName).Nullable().Length(2048);
            Map(dto => dto.DeviceLocation).Nullable().Length(2048);
            Map(dto => dto.StandardGuid).Nullable();
            Map(dto => dto.StandardName).Nullable().Length(500);

            // Media come from the same MediaBaseQualityCheck join table and key columns as
            // QualityCheckMapping's Media, so a summary lists the same media as its full check.
            HasManyToMany(dto => dto.Media).Table("MediaBaseQualityCheck")
                .ParentKeyColumn("QualityCheckId").ChildKeyColumn("MediaBaseId").Cascade.All();
        }    
    }
}

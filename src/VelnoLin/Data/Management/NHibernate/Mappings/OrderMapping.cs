using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.NHibernate.Types;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    ///<summary>
    ///The mapping for <see cref="Order"/>.
    ///</summary>
    public class OrderMapping : ClassMap<OrderDto>
    {
        ///<summary>
        ///Initializes a new instance of the <see cref="OrderMapping"/> class.
        ///</summary>
        public OrderMapping()
        {
            // The table is named FenterixOrder instead of Order, which would clash with the SQL
            // keyword.
            Table("FenterixOrder");
                       
            Id(x => x.Key)
                .Default("0")
                .Column("OrderId")
                .GeneratedBy.Native();

            Map(x => x.Guid)      .Not.Nullable();  
            Map(x => x.AnatomicRegions).Length(1000);  
            Map(x => x.Reason).Length(2000);    
            // The order keeps its own copy of the patient's name, sex and birth date apart from
            // the Patient row.
            Map(x => x.PatientGuid)      .Not.Nullable();     
            Map(x => x.PatientFirstName)        .Length(128);  
            Map(x => x.PatientLastName)        .Length(128);  
            Map(x => x.PatientSex)        .CustomType(typeof(SexStringType)).Length(10);
            // The property name differs from the column, which is PatientBirthday.
            Map(x => x.PatientBirthDate).Column("PatientBirthday");
            Map(x => x.IsPatientPregnant);  
            Map(x => x.WeekOfPregnancy);  
            Map(x => x.ExternalOrderId);  
            Map(x => x.ExternalAccessionNumber).Length(128);
            // State, ScanMode and ExecutionMode are stored as text through custom types, so
            // renaming an enum member changes what is written and what can be read back.
            Map(x => x.State)       .Column("OrderState").CustomType(typeof(OrderStateStringType)).Not.Nullable();
            Map(x => x.ScanMode).Column("ScanMode").CustomType(typeof(ScanModeStringType)).Not.Nullable();
            Map(x => x.ExecutionMode).Column("ExecutionMode").CustomType(typeof(OrderExecutionModeStringType)).Nullable();
            Map(x => x.RequestingStation)       .Length(128);
            Map(x => x.CreationTimeStamp).Not.Nullable();
            Map(x => x.PatientId)      .Not.Nullable();
            Map(x => x.IsDeleted).Not.Nullable();
            Map(x => x.DeletionDate).Nullable();

            // The parent order is held by its Guid, a plain value (not an association); with no
            // column given, the column is named Parent.
            Map(x => x.Parent).Nullable();  
          
            References(x => x.IndicatingDoctor, "IndicatingDoctor");
            References(x => x.RadiologyTech, "RadiologyTech");  
            // The media type is loaded in the same query by join, and its key column is
            // MediaBaseDescriptorId.
            References(x => x.OrderMediaType, "MediaBaseDescriptorId").Fetch.Join();
        }    
    }
}

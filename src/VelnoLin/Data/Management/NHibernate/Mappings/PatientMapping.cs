using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.NHibernate.Types;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    ///<summary>
    ///The mapping for <see cref="Patient"/>.
    ///</summary>
    public class PatientMapping : ClassMap<PatientDto>
    {
        ///<summary>
        ///Initializes a new instance of the <see cref="PatientMapping"/> class.
        ///</summary>
        public PatientMapping()
        {
            // The Id default "0" only affects generated schema; Native generation sets the real
            // key on insert.
            Table("Patient");
                       
            Id(x => x.Key)
                .Default("0")
                .Column("PatientId")
                .GeneratedBy.Native();

            Map(x => x.Guid)      .Not.Nullable();  
            Map(x => x.FirstName)        .Not.Nullable()    .Length(128);  
            Map(x => x.LastName)        .Not.Nullable()    .Length(128);  
            // Sex is stored as text of up to 10 characters through SexStringType and must not be
            // null.
            Map(x => x.Sex)        .CustomType(typeof(SexStringType)).Not.Nullable()        .Length(10);
            Map(x => x.BirthDate).Column("Birthday").Nullable();
            Map(x => x.EntryDate) .Not.Nullable();
            // InsuranceNumber maps to SocialInsuranceNo and LatestMediaDate maps to LastDisplayed,
            // so the column names differ from the properties.
            Map(x => x.InsuranceNumber).Column("SocialInsuranceNo").Nullable().Length(256);
            Map(x => x.LatestMediaDate).Column("LastDisplayed").Nullable();
            Map(x => x.PicturePath) .Nullable().Length(255);
            Map(x => x.AttendingDoctorId).Column("DoctorId").Nullable();
            Map(x => x.Birthplace) .Nullable().Length(200);
            Map(x => x.IsDeleted)      .Not.Nullable();
            Map(x => x.DeletionDate).Nullable();
            // The Patient_CardId index is used for lookups by card.
            Map(x => x.CardId).Length(32).Nullable().Index("Patient_CardId");
            // The "0" default lets rows inserted without this column count as an internal card id.
            Map(x => x.IsCardIdExternal).Not.Nullable().Default("0");
            // The card id under the patient model's two names, which the patient search queries; read only, as CardId holds it.
            Map(x => x.ExternalPatientId).Formula("case when IsCardIdExternal = 1 then CardId end").Access.ReadOnly();
            Map(x => x.InternalCardId).Formula("case when IsCardIdExternal = 0 then CardId end").Access.ReadOnly();
        }    
    }
}

using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Management.NHibernate.Types;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    ///<summary>
    ///The mapping for <see cref="PatientCompactDto"/>, the patient as the patient list and storage services
    ///query it: the same Patient table as <see cref="PatientMapping"/>, with Gender on the Sex column and the two
    ///modification stamps.
    ///</summary>
    public class PatientCompactMapping : ClassMap<PatientCompactDto>
    {
        public PatientCompactMapping()
        {
            Table("Patient");

            Id(x => x.Key)
                .Default("0")
                .Column("PatientId")
                .GeneratedBy.Native();

            Map(x => x.Guid).Not.Nullable();
            Map(x => x.FirstName).Not.Nullable().Length(128);
            Map(x => x.LastName).Not.Nullable().Length(128);
            Map(x => x.Gender).Column("Sex").CustomType(typeof(SexStringType)).Not.Nullable().Length(10);
            Map(x => x.BirthDate).Column("Birthday").Nullable();
            Map(x => x.EntryDate).Not.Nullable();
            Map(x => x.InsuranceNumber).Column("SocialInsuranceNo").Nullable().Length(256);
            Map(x => x.LatestMediaDate).Column("LastDisplayed").Nullable();
            Map(x => x.AttendingDoctorId).Column("DoctorId").Nullable();
            Map(x => x.BirthPlace).Column("Birthplace").Nullable().Length(200);
            Map(x => x.IsDeleted).Not.Nullable();
            Map(x => x.DeletionDate).Nullable();
            Map(x => x.CardId).Length(32).Nullable();
            Map(x => x.IsCardIdExternal).Not.Nullable().Default("0");
            Map(x => x.EntityModified).Nullable();
            Map(x => x.PatientModified).Nullable();
        }
    }
}

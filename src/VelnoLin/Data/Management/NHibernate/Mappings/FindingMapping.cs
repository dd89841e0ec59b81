/*
 * Maps FindingDto onto the Finding table with a natively generated Id key; PatientId,
 * ResponsibleDoctorId and AssociatedMediaId are plain value columns, so NHibernate neither loads
 * nor cascades to what they point at.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    public class FindingMapping : ClassMap<FindingDto>
    {
        public FindingMapping()
        {
            Table("Finding");

            Id(x => x.Key)
                .Default("0")
                .Column("Id")
                .GeneratedBy.Native();

            Map(x => x.Guid)
                .Not.Nullable();
            Map(x => x.AnatomicRegions);
            Map(x => x.CreationTimeStamp);
            // Length(int.MaxValue) lifts NHibernate's default 255-character string length so long
            // descriptions fit.
            Map(x => x.Description)
                .Length(int.MaxValue);
            Map(x => x.Title);
            Map(x => x.AssociatedMediaId);
            Map(x => x.PatientId);
            Map(x => x.ResponsibleDoctorId);
            Map(x => x.IsDeleted)
                .Not.Nullable();
            Map(x => x.DeletionDate)
                .Nullable();
            Map(x => x.ImageFilePath)
                .Nullable();
        }
    }
}

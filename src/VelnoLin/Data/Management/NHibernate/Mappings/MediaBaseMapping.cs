/*
 * Maps MediaBaseDto onto the MediaBase table: file location, timestamps, outsourcing details and
 * deletion state of a media item, plus a joined many-to-one to its descriptor. Several properties
 * map to columns with other names, so HQL and criteria queries use the property names while raw
 * SQL uses the column names.
 */
using FluentNHibernate.Mapping;
using VelnoLin.Data.Dto;
using VelnoLin.Tools.Order;

namespace VelnoLin.Data.Management.NHibernate.Mappings
{
    public class MediaBaseMapping : ClassMap<MediaBaseDto>
    {
        public MediaBaseMapping()
        {
            Table("MediaBase");

            Id(x => x.Key)
                .Column("MediaBaseId")
                .Default("0")
                .GeneratedBy.Native();

            Map(x => x.AnatomicRegions);
            Map(x => x.PatientKey)
                .Column("PatientId");
            // Parent is a plain ParentGuid value rather than a reference, so the parent media is
            // neither loaded nor cascaded; the tree is followed by matching Guid values.
            Map(x => x.Parent)
                .Column("ParentGuid");
            Map(x => x.RootNode)
                .Not.Nullable();
            Map(x => x.Guid)
                .Insert()
                .Update()
                .Not.Nullable();
            Map(x => x.OrderId);
            Map(x => x.Name)
                .Length(300);
            Map(x => x.WasCreatedOnSite)
                .Nullable();
            Map(x => x.CreationTimeStamp)
                .Column("CreationDate")
                .Not.Nullable();
            Map(x => x.InsertionTimeStamp)
                .Column("InsertionDate")
                .Not.Nullable();
            Map(x => x.LatestUseDateTime)
                .Column("LatestUseDate")
                .Nullable();
            Map(x => x.FilePath)
                .Column("MediaFile")
                .Length(256);
            Map(x => x.FileType)
                .Length(50);
            Map(x => x.PreviewFilePath)
                .Length(256);
            Map(x => x.ImportHash)
                .Column("MediaHash")
                .Length(50)
                .Nullable();
            Map(x => x.IsInitial)
                .Not.Nullable();
            Map(x => x.OutsourcedDate)
                .Nullable();
            Map(x => x.InsourcedDate)
                .Nullable();
            Map(x => x.OutsourcedFile)
                .Length(256);
            // Holds a single character.
            Map(x => x.OutsourcedLocation)
                .Length(1);
            Map(x => x.OutsourcingType)
                .Length(50);
            Map(x => x.OutsourcingVolume)
                .Length(50);
            Map(x => x.IsDeleted)
                .Not.Nullable();
            Map(x => x.IsHidden)
                .Not.Nullable();
            Map(x => x.DeletionDate)
                .Nullable();
            Map(x => x.Vendor)
                .Length(100)
                .Nullable();

            // Cascade.None: saving a media item never saves its descriptor, so the descriptor must
            // already be persisted; Fetch.Join loads it in the same query.
            References(x => x.Descriptor, "MediaBaseDescriptorId")
                .Cascade.None()
                .Fetch.Join();
        }
    }
}

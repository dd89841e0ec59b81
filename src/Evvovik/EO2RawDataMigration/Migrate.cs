/*
 * Converts objects stored with the older type definitions into their current counterparts, with
 * one MigrateObject overload per type. Where the old and current types share an XML layout, the
 * object is serialized to a blob and read back as the current type. Its Version is then reset to
 * the current type's default and MigratedFromVersion is set to 1. The other overloads copy fields
 * one by one and cast enums by numeric value. The quality check overloads also derive the DIN flag
 * from the order's check info and migrate the embedded report blob through MigrateReports.
 */
using System;
using Evvovik.Acquisition.Common.Utils;
using Evvovik.Acquisition.Common.Order.R1;

namespace Evvovik.EO2RawDataMigration
{
    /// <summary>
    /// Provides the methods to migrate objects.
    /// </summary>
    public static class Migrate
    {
        #region Methods
        public static Evvovik.Acquisition.Common.DefinesCurrent.Device MigrateObject(Evvovik.Acquisition.Common.Defines.Device old)
        {
            // The round trip works only while the current type can read the old type's XML;
            // elements it does not know are not carried into the result.
            byte[] oldAsBlob = XmlHelper<Evvovik.Acquisition.Common.Defines.Device>.SerializeToBlob(old);

            Evvovik.Acquisition.Common.DefinesCurrent.Device t = XmlHelper<Evvovik.Acquisition.Common.DefinesCurrent.Device>.DeserializeFromBlob(oldAsBlob);
            // Version comes from a freshly built current instance, so the result carries the
            // current default rather than the old serialized version.
            t.Version = new Evvovik.Acquisition.Common.DefinesCurrent.Device().Version;
            t.MigratedFromVersion = 1;

            return t;
        }

        public static Evvovik.Acquisition.Common.DefinesCurrent.Sidexis.QualityCheckListResult MigrateObject(Evvovik.Acquisition.Common.Defines.Sidexis.QualityCheckListResult old, Evvovik.Acquisition.Common.Order.R1.QualityCheckInfo qualityCheckInfo)
        {
            ulong migrationWarningCount = 0;

            bool isDinBasedOnOrder;
            // With no order info or no check type, IsDin falls back to false and the condition is
            // counted as a migration warning.
            if (qualityCheckInfo == null || qualityCheckInfo.QualityCheckType == null)
            {
                isDinBasedOnOrder = false;
                migrationWarningCount++;
            }
            else
            {
                // The order info is still the old R1 type, so its check type is compared against
                // the old Defines enum; only DIN161_6868 sets IsDin.
                isDinBasedOnOrder = qualityCheckInfo.QualityCheckType.CheckType == Evvovik.Acquisition.Common.Defines.QualityCheckType.CheckTypeEnum.DIN161_6868;
            }

            Evvovik.Acquisition.Common.DefinesCurrent.Sidexis.QualityCheckListResult t = new Evvovik.Acquisition.Common.DefinesCurrent.Sidexis.QualityCheckListResult();
	        // This overload builds the object by hand, so Version is set to the literal 2.0
	        // instead of a constructor default.
	        t.Version = 2.0;
	        t.MigratedFromVersion = 1;
	        t.Id = old.Id;
	        t.QualityCheckId = old.QualityCheckId;
	        t.DeviceIp = old.DeviceIp;
	        t.Name = old.Name;
	        t.Date = old.Date;
	        t.Modality = old.Modality;
	        // SndHvLv_NewCU has no current counterpart, so it becomes Unknown and counts as
	        // another warning.
	        if(old.CheckType == Evvovik.Acquisition.Common.Defines.HARDWARE_SET_TYPE.SndHvLv_NewCU)
	        {
		        t.CheckType = Evvovik.Acquisition.Common.DefinesCurrent.HARDWARE_SET_TYPE.Unknown;  // no longer supported
		        migrationWarningCount++;
	        }
	        else
	        {
		        // Every other check type is cast by number, so the old and current enums must keep
		        // the same underlying values; old value 3 becomes whichever current member has
		        // value 3.
		        t.CheckType = (Evvovik.Acquisition.Common.DefinesCurrent.HARDWARE_SET_TYPE)old.CheckType;
	        }
	        t.Intervall = old.Intervall;
	        t.IsAcceptance = old.IsAcceptance;
            t.IsDin = isDinBasedOnOrder;
	        return t;
        }

        public static Evvovik.Acquisition.Common.DefinesCurrent.Order.OrderInfos.QualityCheckInfo MigrateObject(Evvovik.Acquisition.Common.Order.R1.QualityCheckInfo old, Evvovik.Api.Common.V1.CoreServices.ILogger logger)
        {
            Evvovik.Acquisition.Common.DefinesCurrent.Order.OrderInfos.QualityCheckInfo t = new Evvovik.Acquisition.Common.DefinesCurrent.Order.OrderInfos.QualityCheckInfo();
	        // Unlike the other overloads, the source version is copied from the old object rather
	        // than fixed at 1.
	        t.MigratedFromVersion = old.Version;
	        t.ReportId = old.ReportId;
	        t.QualityCheckId = old.QualityCheckId;
	        // "QualityCheckType"
	        if(old.QualityCheckType != null)
	        {
		        // A null old check type leaves the new one unset; otherwise each enum is cast by
		        // numeric value and the version is stamped 2.0.
		        t.QualityCheckType = new Evvovik.Acquisition.Common.DefinesCurrent.QualityCheckType();
		        t.QualityCheckType.CheckType = (Evvovik.Acquisition.Common.DefinesCurrent.QualityCheckType.CheckTypeEnum)old.QualityCheckType.CheckType;
		        t.QualityCheckType.Interval = old.QualityCheckType.Interval;
		        t.QualityCheckType.MainType = (Evvovik.Acquisition.Common.DefinesCurrent.QualityCheckType.MainTypeEnum)old.QualityCheckType.MainType;
		        t.QualityCheckType.SubType = (Evvovik.Acquisition.Common.DefinesCurrent.HARDWARE_SET_TYPE)old.QualityCheckType.SubType;
		        t.QualityCheckType.Version = 2.0;
	        }
	        t.DataResult = old.DataResult;
	        // The report blob is read as the old ReportDataResult, converted with the old check
	        // type and the logger, then written back as the current type. A null report leaves
	        // Report unset.
	        if(old.Report != null)
	        {
                Evvovik.Acquisition.Common.Defines.ReportDataResult oldResult = XmlHelper<Evvovik.Acquisition.Common.Defines.ReportDataResult>.DeserializeFromBlob(old.Report, typeof(Evvovik.Acquisition.Common.Defines.ReportDataResult));
		        Evvovik.Acquisition.Common.DefinesCurrent.ReportDataResult result = MigrateReports.MigrateReport(oldResult, old.QualityCheckType, logger);
		        t.Report = XmlHelper<Evvovik.Acquisition.Common.DefinesCurrent.ReportDataResult>.GenericSerializeToBlob(result);
	        }
	        t.ImageContainer = old.ImageContainer;
	        // "TiffImage"
	        t.TiffImage = old.TiffImage;
	
	
	        return t;
        }


        public static Evvovik.Acquisition.Common.DefinesCurrent.Media.ImageMetaData MigrateObject(Evvovik.Acquisition.Common.Defines.Media.ImageMetaData old)
        {
            byte[] oldAsBlob = XmlHelper<Evvovik.Acquisition.Common.Defines.Media.ImageMetaData>.SerializeToBlob(old);

            Evvovik.Acquisition.Common.DefinesCurrent.Media.ImageMetaData t = XmlHelper<Evvovik.Acquisition.Common.DefinesCurrent.Media.ImageMetaData>.DeserializeFromBlob(oldAsBlob);
            t.Version = new Evvovik.Acquisition.Common.DefinesCurrent.Media.ImageMetaData().Version;
            t.MigratedFromVersion = 1;

            return t;
        }

        public static Evvovik.Acquisition.Common.DTOsCurrent.ScanDataDTO MigrateObject(Evvovik.Acquisition.Common.DTOs.ScanDataDTO old)
        {
            byte[] oldAsBlob = XmlHelper<Evvovik.Acquisition.Common.DTOs.ScanDataDTO>.SerializeToBlob(old);

            Evvovik.Acquisition.Common.DTOsCurrent.ScanDataDTO t = XmlHelper<Evvovik.Acquisition.Common.DTOsCurrent.ScanDataDTO>.DeserializeFromBlob(oldAsBlob);
            t.Version = new Evvovik.Acquisition.Common.DTOsCurrent.ScanDataDTO().Version;
            t.MigratedFromVersion = 1;

            return t;
        }

        public static Evvovik.Acquisition.Common.DTOsCurrent.SnapshotBasicDTO MigrateObject(Evvovik.Acquisition.Common.DTOs.SnapshotBasicDTO old)
        {
            // Version is not assigned here, so the result keeps whatever the current constructor
            // gives it.
            Evvovik.Acquisition.Common.DTOsCurrent.SnapshotBasicDTO t = new Evvovik.Acquisition.Common.DTOsCurrent.SnapshotBasicDTO();
	        t.MigratedFromVersion = 1; // an old one...
	        t.SnapshotID = old.SnapshotID;
	        t.IsAutoFocus = old.IsAutoFocus;
	        t.IsConstantMeshScale = old.IsConstantMeshScale;
	        t.IsReferenceLayer = old.IsReferenceLayer;
	        t.PartImageContainerList = old.PartImageContainerList;
	        t.JawTypeId = old.JawTypeId;
	        // The jaw region is cast by numeric value, so both JawRegionType enums must agree
	        // member by member.
	        t.JawRegion = (Evvovik.Acquisition.Common.DTOsCurrent.SnapshotBasicDTO.JawRegionType)old.JawRegion;
	        // The old Mesh3D list is what fills FFPanRecoDataList.
	        t.FFPanRecoDataList = old.Mesh3D;
	        t.RCUVersion = old.RCUVersion;
	        t.PersistentMetaData = old.PersistentMetaData;
	
	        return t;
        }

        public static Evvovik.Acquisition.Common.DTOsCurrent.SnapshotEditorDTO MigrateObject(Evvovik.Acquisition.Common.DTOs.SnapshotEditorDTO old)
        {
            byte[] oldAsBlob = XmlHelper<Evvovik.Acquisition.Common.DTOs.SnapshotEditorDTO>.SerializeToBlob(old);

            Evvovik.Acquisition.Common.DTOsCurrent.SnapshotEditorDTO t = XmlHelper<Evvovik.Acquisition.Common.DTOsCurrent.SnapshotEditorDTO>.DeserializeFromBlob(oldAsBlob);
            t.Version = new Evvovik.Acquisition.Common.DTOsCurrent.SnapshotEditorDTO().Version;
            t.MigratedFromVersion = 1;

            return t;
        }

        public static Evvovik.Acquisition.SidexisServer.DTOsCurrent.RawImageDTO MigrateObject(Evvovik.Acquisition.SidexisServer.DTOs.R1.RawImageDTO old)
        {
            Evvovik.Acquisition.SidexisServer.DTOsCurrent.RawImageDTO t = new Evvovik.Acquisition.SidexisServer.DTOsCurrent.RawImageDTO(1);
	        t.MigratedFromVersion = 1;
	        // Only the corrected raw data is carried over, frame by frame in the old list's order;
	        // a null list yields an image with no corrected frames.
	        if(old.RawDataCorrected != null)
	        {
                foreach (byte[] roItem in old.RawDataCorrected)
                {
                t.AddCorrectedRawData(roItem);
		        }
	        }

	
            return t;  
        }
        #endregion Methods
    }
}

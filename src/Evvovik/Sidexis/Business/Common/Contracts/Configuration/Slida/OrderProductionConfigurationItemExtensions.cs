/*
 * Defines three item shapes for per-partner order production settings. The _V1 item carries
 * validation texts and an IsNew flag; the _V2 item adds export options; the current item adds
 * UseBitDepthOfOriginalImage on top of the _V2 fields. The extensions compare current items. The
 * list comparison checks the count first and then pairs items by position. The item comparison
 * checks fields one by one and stops at the first difference.
 */
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida
{
    /// <summary>
    /// Config version number
    /// </summary>
    public class OrderProductionConfigurationItem_V1
    {
        public string MailboxValidationError { get; set; }

        public string PartnerNameValidationError { get; set; }
        
        public bool IsNew { get; set; }

        public string PartnerName { get; set; }

        public string MailboxFilename { get; set; }

        public bool IsAccounting { get; set; }

        public bool ReportInternalIdIfExternalIsMissing { get; set; }

        public bool IsPatientDataBase { get; set; }

        public bool IsImageExchange { get; set; }

        public bool AutomaticallyReceivesCopy { get; set; }

        public bool IntegratePatientNameInImageFileName { get; set; }

        public bool CanBeAccessedByProgramChange { get; set; }

        public string NameAndPathOfSoftware { get; set; }

        public string WindowClassName { get; set; }

        /// <summary>
        /// Returns the current item class name via nameof, not this _V1 class name.
        /// </summary>
        public string TypeIdentifier => nameof(OrderProductionConfigurationItem);
    }

    /// <summary>
    /// Version 2.
    /// Declare major version changes here
    /// This way previous config versions can be converted into the new version
    /// To convert this type of config back and forth a convert class has to be implemented
    /// </summary>
    public class OrderProductionConfigurationItem_V2
    {
        public string PartnerName { get; set; }

        public string MailboxFilename { get; set; }

        public bool IsAccounting { get; set; }

        public bool ReportInternalIdIfExternalIsMissing { get; set; }

        public bool IsPatientDataBase { get; set; }

        public bool IsImageExchange { get; set; }

        public bool AutomaticallyReceivesCopy { get; set; }

        public bool IntegratePatientNameInImageFileName { get; set; }

        public bool CanBeAccessedByProgramChange { get; set; }

        public string NameAndPathOfSoftware { get; set; }

        public string WindowClassName { get; set; }

        /// <summary>
        /// Value set defined in SlidaExportOption: PartnerCanReceiveVolume, Sidexis or Thumbnail2D.
        /// </summary>
        public SlidaExportOption SlidaExportOption { get; set; }

        /// <summary>
        /// Dcm or Dicomdir, with explicit values 0 and 1.
        /// </summary>
        public Slida3DExportFileFormatOption Slida3DExportFileFormatOption { get; set; }

        public bool ExportFileFormatFacescanObj { get; set; }
        
        public bool EnableThirdPartyVolumeExport { get; set; }

        public string ThirdPartyVolumeExportProfileName { get; set; }
    }
    
    public class OrderProductionConfigurationItem
    {
        public string PartnerName { get; set; }

        public string MailboxFilename { get; set; }

        public bool IsAccounting { get; set; }

        public bool ReportInternalIdIfExternalIsMissing { get; set; }

        public bool IsPatientDataBase { get; set; }

        public bool IsImageExchange { get; set; }

        public bool AutomaticallyReceivesCopy { get; set; }

        public bool IntegratePatientNameInImageFileName { get; set; }

        public bool CanBeAccessedByProgramChange { get; set; }

        public string NameAndPathOfSoftware { get; set; }

        public string WindowClassName { get; set; }

        public SlidaExportOption SlidaExportOption { get; set; }

        public Slida3DExportFileFormatOption Slida3DExportFileFormatOption { get; set; }

        public bool ExportFileFormatFacescanObj { get; set; }

        public bool EnableThirdPartyVolumeExport { get; set; }

        public string ThirdPartyVolumeExportProfileName { get; set; }

        public bool UseBitDepthOfOriginalImage { get; set; }
    }


    public static class OrderProductionConfigurationItemExtensions
    {
        public static bool IsModified(this IEnumerable<OrderProductionConfigurationItem> thisItems, IEnumerable<OrderProductionConfigurationItem> otherItems)
        {
            // Materializes both sequences once, so counting and indexing do not re-enumerate them.
            // A null sequence makes ToArray throw ArgumentNullException.
            OrderProductionConfigurationItem[] thisArray = thisItems.ToArray();
            OrderProductionConfigurationItem[] otherArray = otherItems.ToArray();

            // Different lengths count as modified without looking at any item. Example: three
            // items against two returns true at once.
            if (thisArray.Count() != otherArray.Count()) return true;

            // Order matters: item i is only compared with item i. The same two items in swapped
            // positions therefore compare as modified.
            for (int i = 0; i < thisArray.Count(); i++)
            {
                if(thisArray[i].IsModified(otherArray[i])) return true;
            }
            
            return false;
        }

        /// <summary>
        /// Compares sixteen properties, from PartnerName through ThirdPartyVolumeExportProfileName,
        /// and returns true at the first one that differs.
        /// </summary>
        public static bool IsModified(this OrderProductionConfigurationItem thisItem, OrderProductionConfigurationItem otherItem)
        {
            // String fields use ==, which compares text by value, so equal text held in different
            // instances counts as unchanged. Null and empty count as different.
            if (thisItem.PartnerName != otherItem.PartnerName) return true;
            if (thisItem.MailboxFilename != otherItem.MailboxFilename) return true;
            if (thisItem.IsAccounting != otherItem.IsAccounting) return true;
            if (thisItem.ReportInternalIdIfExternalIsMissing != otherItem.ReportInternalIdIfExternalIsMissing) return true;
            if (thisItem.IsPatientDataBase != otherItem.IsPatientDataBase) return true;
            if (thisItem.IsImageExchange != otherItem.IsImageExchange) return true;
            if (thisItem.AutomaticallyReceivesCopy != otherItem.AutomaticallyReceivesCopy) return true;
            if (thisItem.IntegratePatientNameInImageFileName != otherItem.IntegratePatientNameInImageFileName) return true;
            if (thisItem.CanBeAccessedByProgramChange != otherItem.CanBeAccessedByProgramChange) return true;
            if (thisItem.NameAndPathOfSoftware != otherItem.NameAndPathOfSoftware) return true;
            if (thisItem.WindowClassName != otherItem.WindowClassName) return true;
            // Enum fields compare by their numeric value.
            if (thisItem.SlidaExportOption != otherItem.SlidaExportOption) return true;
            if (thisItem.Slida3DExportFileFormatOption != otherItem.Slida3DExportFileFormatOption) return true;
            if (thisItem.ExportFileFormatFacescanObj != otherItem.ExportFileFormatFacescanObj) return true;
            if (thisItem.EnableThirdPartyVolumeExport != otherItem.EnableThirdPartyVolumeExport) return true;
            if (thisItem.ThirdPartyVolumeExportProfileName != otherItem.ThirdPartyVolumeExportProfileName) return true;

            return false;
        }
    }
}

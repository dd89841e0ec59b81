/*
 * Holds string keys that name target types and metadata anchors. They are public static fields
 * without readonly, so any code can reassign them at runtime.
 */
namespace Evvovik.Acquisition.Common.Defines.Sidexis
{
    public class TargetKeys
    {
        /// <summary>
        /// Three keys are full interface type names; the others are short labels.
        /// </summary>
        public static string RasterImageModel = "VelnoLin.Business.MediaManagement.Contracts.MediaBase.IRasterImageModel";
        public static string DeviceInfoMetadataAnchor = "DeviceInfoMetadataAnchor";
        public static string OrderModel = "VelnoLin.Business.OrderManagement.Contracts.IOrderModel";
        public static string ScanModel = "VelnoLin.Business.MediaManagement.Contracts.MediaBase.IScanModel";
        public static string QualityCheckInfo = "QualityCheckInfo";
        public static string QualityCheckInfoMetadataAnchor = "QualityCheckInfoMetadataAnchor";
        public static string QualityCheckListResult = "QualityCheckListResult";
    }
}

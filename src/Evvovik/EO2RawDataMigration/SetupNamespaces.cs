/*
 * Checks and registers the metadata namespaces of the eight old stored types that the migration
 * reads. IsDefined reports true only when all eight are already present. Define creates each
 * namespace and binds its old type as typed metadata under a target anchor: device info, device
 * quality check info, a scan model or a raster image model. The two nested interfaces exist only
 * to serve as those scan and raster image anchor types, each identified by a Guid.
 */
using System;
using Evvovik.Api.Common.V1.Metadata;
using Evvovik.Acquisition.Common.Defines.Sidexis;
using Evvovik.Acquisition.Common.Defines;
using Evvovik.Acquisition.Common.DTOs;
using Evvovik.Acquisition.Common.Order.R1;
using Evvovik.Acquisition.Common.Defines.Media;
using Evvovik.Acquisition.SidexisServer.DTOs.R1;
using DeviceInfo = VelnoLin.Api.DeviceService.V2.Types.DeviceInfo;
using DeviceQualityCheckInfo = VelnoLin.Api.DeviceService.V2.Types.QualityCheckInfo;

namespace Evvovik.EO2RawDataMigration
{
	/// <summary>
	/// Provides the methods to set the namespaces.
	/// </summary>
	internal static class SetupNamespaces
	{
        #region Types
        /// <summary>
        /// This is the anchor type for scan data and raw image metadata.
        /// </summary>
        public interface IScanModel
        {
            Guid Guid { get; }
        }

        /// <summary>
        /// This is the anchor type for image metadata and both snapshot DTOs.
        /// </summary>
        public interface IRasterImageModel
        {
            Guid Guid { get; }
        }
        #endregion Types
        
        #region Methods
        /// <summary>
		/// Determines whether the namespaces are defined.
		/// </summary>
		/// <param name="namespaceLocator">The namespace locator.</param>
		/// <returns><c>true</c> if the namespaces are defined; otherwise, <c>false</c>.</returns>
		public static bool IsDefined(INamespaceLocator namespaceLocator)
		{
			// The && chain stops at the first missing namespace. The list must name the same eight
			// namespaces as Define, or this check can disagree with what was actually registered.
			bool isDefined = namespaceLocator.NamespaceIsDefinedFor(Device.NAMESPACE)
								&& namespaceLocator.NamespaceIsDefinedFor(QualityCheckListResult.NAMESPACE)
								&& namespaceLocator.NamespaceIsDefinedFor(QualityCheckInfo.NAMESPACE)
								&& namespaceLocator.NamespaceIsDefinedFor(ScanDataDTO.NAMESPACE)
								&& namespaceLocator.NamespaceIsDefinedFor(RawImageDTO.NAMESPACE)
								&& namespaceLocator.NamespaceIsDefinedFor(ImageMetaData.NAMESPACE)
								&& namespaceLocator.NamespaceIsDefinedFor(SnapshotBasicDTO.NAMESPACE)
								&& namespaceLocator.NamespaceIsDefinedFor(SnapshotEditorDTO.NAMESPACE);
			return isDefined;
		}

		/// <summary>
		/// Definition of the namespaces.
		/// </summary>
		/// <param name="namespaceDefiner">The namespace definer.</param>
		public static void Define(INamespaceDefiner namespaceDefiner)
		{
			// Each registration pairs the anchor type with the old stored type, the target key
			// that places it, and the type's own metadata key.
			namespaceDefiner
				.DefineNamespaceFor(Device.NAMESPACE)
				.DefineTypedMetadata<DeviceInfo, Device>(
					TargetKeys.DeviceInfoMetadataAnchor, 
					Device.METADATA_KEY);
			namespaceDefiner
				.DefineNamespaceFor(QualityCheckListResult.NAMESPACE)
				.DefineTypedMetadata<DeviceQualityCheckInfo, QualityCheckListResult>(
					TargetKeys.QualityCheckInfoMetadataAnchor, 
					QualityCheckListResult.METADATA_KEY);
			// Both quality check types share the same anchor type and target key; only their
			// namespace and metadata key keep them apart.
			namespaceDefiner
				.DefineNamespaceFor(QualityCheckInfo.NAMESPACE)
				.DefineTypedMetadata<DeviceQualityCheckInfo, QualityCheckInfo>(
					TargetKeys.QualityCheckInfoMetadataAnchor, 
					QualityCheckInfo.METADATA_KEY);
			namespaceDefiner
				.DefineNamespaceFor(ScanDataDTO.NAMESPACE)
				.DefineTypedMetadata<IScanModel, ScanDataDTO>(
					TargetKeys.ScanModel, 
					ScanDataDTO.METADATA_KEY);
			// Raw image data sits on the same scan model anchor as ScanDataDTO and differs only by
			// namespace and metadata key.
			namespaceDefiner
				.DefineNamespaceFor(RawImageDTO.NAMESPACE)
				.DefineTypedMetadata<IScanModel, RawImageDTO>(
					TargetKeys.ScanModel, 
					RawImageDTO.METADATA_KEY);
			namespaceDefiner
				.DefineNamespaceFor(ImageMetaData.NAMESPACE)
				.DefineTypedMetadata<IRasterImageModel, ImageMetaData>(
					TargetKeys.RasterImageModel, 
					ImageMetaData.METADATA_KEY);
			namespaceDefiner
				.DefineNamespaceFor(SnapshotBasicDTO.NAMESPACE)
				.DefineTypedMetadata<IRasterImageModel, SnapshotBasicDTO>(
					TargetKeys.RasterImageModel, 
					SnapshotBasicDTO.METADATA_KEY);
			namespaceDefiner
				.DefineNamespaceFor(SnapshotEditorDTO.NAMESPACE)
				.DefineTypedMetadata<IRasterImageModel, SnapshotEditorDTO>(
					TargetKeys.RasterImageModel, 
					SnapshotEditorDTO.METADATA_KEY);
		}
        #endregion Methods
	}
}

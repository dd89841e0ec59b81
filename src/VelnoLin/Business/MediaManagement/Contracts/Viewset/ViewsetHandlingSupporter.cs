/*
 * Extension helpers that recognize viewset scans: a logical name must start with "Viewset",
 * ignoring case under the invariant culture, and the category must be Scan. The other overloads
 * take the descriptor from a summary, a scan or an order and yield false when that object or its
 * descriptor is null.
 */
using System;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Tools.Extensions.Media;

namespace VelnoLin.Business.MediaManagement.Contracts.Viewset
{
	public static class ViewsetHandlingSupporter
	{
		/// <summary>
		/// For example, "VIEWSET_FMX" gives true and "FmxViewset" gives false; a null name throws,
		/// since StartsWith is called on it.
		/// </summary>
		public static bool IsViewsetLogicalName(this string logicalName) => logicalName.StartsWith("Viewset", StringComparison.InvariantCultureIgnoreCase);
		
		public static bool IsViewsetScan(this string logicalName, MediaCategory category) =>
			category == MediaCategory.Scan && IsViewsetLogicalName(logicalName); 
			
		
		public static bool IsViewsetScanDescriptor(this IMediaBaseDescriptorModel? mediaBaseDescriptor) =>
			mediaBaseDescriptor != null && IsViewsetScan(mediaBaseDescriptor.LogicalName, mediaBaseDescriptor.Category); 
		
		public static bool IsViewsetScan(this IMediaSummary? mediaSummary) => IsViewsetScanDescriptor(mediaSummary?.MediaDescriptor);

		public static bool IsViewsetScan(this IScanModel? scanModel) => IsViewsetScanDescriptor(scanModel?.MediaDescriptor); 
			
		public static bool IsViewsetScanOrder(this IOrderModel? orderModel) => IsViewsetScanDescriptor(orderModel?.OrderMediaType); 
		
	}
}

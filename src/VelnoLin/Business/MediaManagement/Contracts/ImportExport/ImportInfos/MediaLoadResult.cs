/*
 * Collects what one load yields: the created media tree, plain and extended orders, findings,
 * extension media, acquisition patches, viewsets and byte chunks keyed by string. Every
 * constructor and AddGenxData replace a null collection with an empty one, so readers never see
 * null. The tree and Orders are fixed at construction. The other collections are replaced as a
 * group by AddGenxData. Merge builds a new result through the three-argument constructor and then
 * AddGenxData.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos
{
	public class MediaLoadResult
	{
		public MediaLoadResult(IMediaBaseModel createdMediaBaseModelTree,
			IReadOnlyCollection<OrderImportInfo>? orders = null,
			IReadOnlyCollection<FindingImportInfo>? findings = null)
		{
			CreatedMediaBaseModelTree = createdMediaBaseModelTree;
			Orders = orders ?? [];
			ExtendedOrders = [];
			Findings = findings ?? [];
			ExtensionMedia = [];
			AcqisitionInfoPatches = [];
			Viewsets = [];
			RelevantChunks = new Dictionary<string, byte[]>();
		}

		/// <summary>
		/// Keeps the left model tree; orders are deduplicated by identity, the other lists are only
		/// concatenated.
		/// </summary>
		/// <summary>
		/// The form of the importers: also the extension media of the tree and the chunks (by virtual path) that go
		/// with it.
		/// </summary>
		public MediaLoadResult(IMediaBaseModel createdMediaBaseModelTree,
			IReadOnlyCollection<OrderImportInfo>? orders,
			IReadOnlyCollection<FindingImportInfo>? findings,
			IReadOnlyCollection<ExtensionMediaImportInfo>? extensionMedia,
			IDictionary<string, byte[]>? relevantChunks)
			: this(createdMediaBaseModelTree, orders, findings)
		{
			// Runs after the three-argument constructor and overrides its empty ExtensionMedia and
			// RelevantChunks; the given dictionary is stored by reference, so later changes by the
			// caller show here.
			ExtensionMedia = extensionMedia ?? [];
			RelevantChunks = relevantChunks ?? new Dictionary<string, byte[]>();
		}

		public static MediaLoadResult Merge(MediaLoadResult left, MediaLoadResult right)
		{
			// Distinct uses OrderImportInfo.Equals, so a right order with the same identity as a
			// left one (for example RequestID "R1" in both) is dropped and the left one kept; the
			// right tree is discarded.
			MediaLoadResult mergedResult = new(
				left.CreatedMediaBaseModelTree,
				left.Orders.Concat(right.Orders).Distinct().ToList());

			mergedResult.AddGenxData(
				left.ExtendedOrders.Concat(right.ExtendedOrders).ToArray(),
				left.Findings.Concat(right.Findings).ToArray(),
				left.ExtensionMedia.Concat(right.ExtensionMedia).ToList(),
				left.AcqisitionInfoPatches.Concat(right.AcqisitionInfoPatches).ToList(),
				left.Viewsets.Concat(right.Viewsets).ToList(),
				left.RelevantChunks.Concat(right.RelevantChunks).GroupBy(pair => pair.Key).ToDictionary(group => group.Key, group => group.First().Value));

			return mergedResult;
		}

		public IMediaBaseModel CreatedMediaBaseModelTree { get; }

		public IReadOnlyCollection<OrderImportInfo> Orders { get; }

		public IReadOnlyCollection<OrderImportInfoExtended> ExtendedOrders { get; private set; }

		public IReadOnlyCollection<FindingImportInfo> Findings { get; private set; }

		public IReadOnlyCollection<ExtensionMediaImportInfo> ExtensionMedia { get; private set; }

		public IReadOnlyCollection<AcquisitionInfoPatchImportInfo> AcqisitionInfoPatches { get; private set; }

		public IReadOnlyCollection<ViewsetImportInfo> Viewsets { get; private set; }

		public IDictionary<string, byte[]> RelevantChunks { get; private set; }

		/// <summary>
		/// Replaces, never appends: findings, extension media and chunks set by a constructor are
		/// overwritten, and each null argument becomes an empty collection.
		/// </summary>
		public void AddGenxData(IReadOnlyCollection<OrderImportInfoExtended>? extendedOrders,
			IReadOnlyCollection<FindingImportInfo>? findings,
			IReadOnlyCollection<ExtensionMediaImportInfo>? extensionMedia,
			IReadOnlyCollection<AcquisitionInfoPatchImportInfo>? acqisitionInfoPatches,
			IReadOnlyCollection<ViewsetImportInfo>? viewsets,
			Dictionary<string, byte[]> relevantChunks)
		{
			ExtendedOrders = extendedOrders ?? [];
			Findings = findings ?? [];
			ExtensionMedia = extensionMedia ?? [];
			AcqisitionInfoPatches = acqisitionInfoPatches ?? [];
			Viewsets = viewsets ?? [];
			RelevantChunks = relevantChunks ?? new Dictionary<string, byte[]>();
		}
	}
}

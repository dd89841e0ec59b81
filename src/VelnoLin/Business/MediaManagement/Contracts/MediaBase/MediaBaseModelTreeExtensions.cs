using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    public static class MediaBaseModelTreeExtensions
    {
        /// <summary>
        /// Saves the root and every descendant, parent before children, inserting transient models
        /// and updating stored ones. Returns only the inserted models, in tree order.
        /// </summary>
        public static List<IMediaBaseModel> SaveTree(this IMediaBaseModelRoot mediaBaseModelRoot, bool keepMediaStateIncomplete = false)
        {
            // Copied to an array first so that inserting, which can change Ids, does not change
            // the order of the walk while it runs.
            IMediaBaseModel[] mediaBaseModels = mediaBaseModelRoot.GetSelfAndAllChildrenModels().ToArray();
            var modelsThatWereIncertedFirst = new List<IMediaBaseModel>();

            foreach (IMediaBaseModel mediaBaseModel in mediaBaseModels)
            {
                // Transient means Id <= 0; only those are cast to INewMediaBaseModel, so a
                // transient model without that interface makes the cast throw.
                if (mediaBaseModel.IsTransient())
                {
                    ((INewMediaBaseModel)mediaBaseModel).Insert(keepMediaStateIncomplete);
                    modelsThatWereIncertedFirst.Add(mediaBaseModel);
                }
                else
                {
                    mediaBaseModel.Update();
                }
            }

            return modelsThatWereIncertedFirst;
        }

        /// <summary>
        /// Hangs the child below this (new) model of the tree, as the importers build their trees.
        /// </summary>
        public static void AddChild(this IMediaBaseModel parent, IMediaBaseModel child)
        {
            ((INewMediaBaseModel)parent).AddChild(child);
        }

        /// <summary>
        /// Returns the order either of the very own media or - if not set - of the root node.
        /// Returns null if neither of them has a linked order.
        /// </summary>
        public static IOrderModel TryGetOrderFromTree(this IMediaBaseModel mediaBaseModel)
        {
            // Throws if RootNode is null when the media has no order of its own.
            return mediaBaseModel.Order ?? mediaBaseModel.RootNode.Order;
        }

        public static IEnumerable<IMediaBaseModel> GetSelfAndAllChildrenModels(this IMediaBaseModel node)
        {
            return node.Wrap().Concat(node.GetAllChildrenModels());
        }

        public static IEnumerable<IMediaBaseModel> GetAllChildrenModels(this IMediaBaseModel node)
        {
            // Depth-first, with each child followed by its whole subtree; the sequence is lazy and
            // re-walks the tree on every enumeration.
            return node.ChildNodes.SelectMany(mediaBaseModel => mediaBaseModel.Wrap().Concat(mediaBaseModel.GetAllChildrenModels()));
        }

        public static IEnumerable<IMediaBaseModel> MeAndDescendants(this IMediaBaseModel media)
        {
            // Eager pre-order list with the node itself first; same order as
            // GetSelfAndAllChildrenModels but built at once.
            var media2D2DDescendants = media.ChildNodes.SelectMany(MeAndDescendants).ToList();
            media2D2DDescendants.Insert(0, media);
            return media2D2DDescendants;
        }

        /// <summary>
        /// Indicates, whether LR Marker should be deleted.
        /// </summary>
        public static bool ShouldLRMarkerBeRemoved(this IMediaBaseModel mediaBaseModel)
        {
            return mediaBaseModel.MediaDescriptor.IsIntraoral()
                || mediaBaseModel.MediaDescriptor.IsPhoto();
        }

        public static string GetEffectiveClassicTakeType(this IMediaBaseModel mediaBaseModel, bool fillWithSpaces = false)
        {
            string region = mediaBaseModel.EffectiveRegion;
            string takeType = mediaBaseModel.EffectiveTakeType;

            return GetEffectiveClassicTakeType(region, takeType, fillWithSpaces);
        }

        /// <summary>
        /// Without padding null parts just drop out, e.g. "18"+null gives "18". With padding a
        /// blank part becomes two spaces, e.g. null+"PA" gives "  PA", so the width stays fixed for
        /// two-character codes.
        /// </summary>
        public static string GetEffectiveClassicTakeType(string region, string takeType, bool fillWithSpaces)
        {
            if (!fillWithSpaces)
            {
                return region + takeType;
            }
            else
            {
                return (string.IsNullOrWhiteSpace(region) ? "  " : region) + (string.IsNullOrWhiteSpace(takeType) ? "  " : takeType);
            }
        }

        /// <summary>
        /// Converts the combines effective region and take type into a localized string, if possible.
        /// <para/>
        /// The <paramref name="isDentalSchemaFdi"/>-parameter should be set based on the logic in
        /// <see cref="VelnoLin.Tools.Types.ClassicTakeTypeHelper.LocalizeTooth(string, string)"/>.
        /// </summary>
        public static object GetLocalizedClassicTakeType(this IMediaBaseModel mediaBaseModel, bool isDentalSchemaFdi)
        {
            var takeType = mediaBaseModel.EffectiveTakeType;
            var region = mediaBaseModel.EffectiveRegion;

            // Only tooth take types get a localized region; the take type is always appended
            // unchanged.
            return (ClassicTakeTypeHelper.IsToothType(takeType) ? ToothString.Localize(region, isDentalSchemaFdi) : region) + takeType;
        }

        /// <summary>
        /// Indicates whether a MediaBaseModel is transient
        /// </summary>
        public static bool IsTransient(this IMediaBaseModel mediaBaseModel)
        {
            // Zero and negative Ids both count as not yet stored.
            return mediaBaseModel.Id <= 0;
        }

        /// <summary>
        /// Indicates whether a MediaBaseModel is stored already (the opposite of IsTransient).
        /// </summary>
        public static bool IsSaved(this IMediaBaseModel mediaBaseModel)
        {
            return !mediaBaseModel.IsTransient();
        }

        private static bool IsDisplayable(IMediaBaseModel mediaBaseModel)
        {
            return mediaBaseModel is IRasterImageModel ||
                   mediaBaseModel is IVolumeModel ||
                   mediaBaseModel is ICadCamCaseModel;
        }

        public static string GetAcquisitionDateTimeLabel(this IMediaBaseModel mediaBaseModel)
        {
            // Falls back to creation time when no acquisition time was recorded; "G" formats with
            // the current culture.
            var acquisitionDateTime = mediaBaseModel.AcquisitionInfo.General.AcquisitionDateTime ?? mediaBaseModel.CreationTimeStamp;
            return acquisitionDateTime.ToString("G");
        }
    }
}

/*
 * Converts media frame models, media base models and media summary containers into API MediaInfo
 * objects, and adds two small helpers for enum mapping and a call-once guard. The model path and
 * the summary-container path follow the same pattern. Each one tests for a volume, then an
 * extension, then a projection, builds the parent volume's info for child media, and falls back to
 * UnknownMediaInfo for anything else. Frame conversion also attaches the view focus and direction
 * to volume results. Sequence overloads call ToList, so every element is converted when the method
 * is called, not on later enumeration.
 */
namespace Evvovik.Api.Planning.V3.Internal.Framework
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
    using MediaSummaryTypes = VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryTypes;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
    using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using VelnoLin.Tools;
    using Evvovik.Api.Planning.V3.MediaModelTypes;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;


    internal static class Extensions
    {
        /// <summary>
        /// The same workspace is passed to every frame; ToList makes the conversion run once, here,
        /// instead of on each enumeration.
        /// </summary>
        public static IEnumerable<MediaInfo> ToMediaInfo(
            this IEnumerable<IMediaFrameModel> that,
            IMediaWorkspaceBase sourceWorkspace = null)
            => that.Select(it => it.ToMediaInfo(sourceWorkspace)).ToList();

        /// <summary>
        /// Converts the frame's root media first; only a volume result gets view information, and
        /// every other kind is returned unchanged.
        /// </summary>
        private static MediaInfo ToMediaInfo(
            this IMediaFrameModel that,
            IMediaWorkspaceBase sourceWorkspace = null)
        {
            var mediaInfo = that.MediaRoot.ToMediaInfo();

            if (mediaInfo is VolumeMediaInfo volumeMediaInfo)
            {
                // Both casts give null when the workspace is null or lacks that capability, which
                // steers the lines below to their fallbacks.
                var viewFocusStateProvider = sourceWorkspace as IViewFocusStateProvider;
                var viewDirectionProvider = sourceWorkspace as IViewDirectionProvider;

                // When the workspace is not a focus provider, the whole conditional chain is null
                // and the frame's own display focus point is used.
                var viewFocusPoint = viewFocusStateProvider?.GetViewFocus().FocusPointPosition
                                     ?? that.DisplayFocus.Point;
                // Stays null when the workspace is not a direction provider; no fallback is taken
                // from the frame.
                var viewDirectionVector = viewDirectionProvider?.TryGetRotationVector();

                volumeMediaInfo.SupplyViewInformation(new VolumeViewInfo(viewFocusPoint, viewDirectionVector));
            }

            return mediaInfo;
        }

        /// <summary>
        /// An extension or projection counts only when its parent node is a volume; otherwise, such
        /// as an extension under a projection, it falls through to UnknownMediaInfo.
        /// </summary>
        internal static MediaInfo ToMediaInfo(this IMediaBaseModel that)
        {
            if (that is IVolumeModel vol) return vol.ToMediaInfo();

            if (that is IExtensionMediaModel ext && ext.ParentNode is IVolumeModel) return ext.ToMediaInfo();

            if (that is IRasterImageModel proj && proj.ParentNode is IVolumeModel) return proj.ToMediaInfo();

            // we don't know what this type should have for a parent in the API and we wouldn't
            // know what parent to look for anyway, so return an UnknownMediaInfo
            return new UnknownMediaInfo(that.Guid, that.Name, that.CreationTimeStamp, that.MediaDescriptor.LogicalName,
                                        that.ClassicRegions, that.RootNode.Patient.Guid);
        }

        /// <summary>
        /// Unlike the dispatcher above, this public overload does not check the parent type itself
        /// before converting ParentNode.
        /// </summary>
        public static ExtensionMediaInfo ToMediaInfo(this IExtensionMediaModel that)
            => new ExtensionMediaInfo(parentMedia: that.ParentNode.ToMediaInfo(),
                                      guid: that.Guid,
                                      name: that.Name,
                                      acquisitionOrImportTimeStamp: that.CreationTimeStamp,
                                      descriptorLogicalName: that.MediaDescriptor.LogicalName,
                                      anatomicRegions: that.ClassicRegions,
                                      patientGuid: that.RootNode.Patient.Guid);

        /// <summary>
        /// The cast depends on the parent being a volume, and the only caller in this file checks
        /// that before calling.
        /// </summary>
        private static ProjectionMediaInfo ToMediaInfo(this IRasterImageModel that)
            => new ProjectionMediaInfo(parentMedia: ((IVolumeModel) that.ParentNode).ToMediaInfo(),
                                       guid: that.Guid,
                                       name: that.Name,
                                       acquisitionOrImportTimeStamp: that.CreationTimeStamp,
                                       descriptorLogicalName: that.MediaDescriptor.LogicalName,
                                       anatomicRegions: that.ClassicRegions,
                                       patientGuid: that.RootNode.Patient.Guid);

        private static VolumeMediaInfo ToMediaInfo(this IVolumeModel that)
            => new VolumeMediaInfo(guid: that.Guid,
                                   name: that.Name,
                                   acquisitionOrImportTimeStamp: that.CreationTimeStamp,
                                   descriptorLogicalName: that.MediaDescriptor.LogicalName,
                                   anatomicRegions: that.ClassicRegions,
                                   patientGuid: that.RootNode.Patient.Guid);

        /// <summary>
        /// The method group binds to the single-container overload below, so each element goes
        /// through the same type dispatch.
        /// </summary>
        public static IEnumerable<MediaInfo> ToMediaInfo(this IEnumerable<IMediaSummaryContainer> that)
            => that.Select(ToMediaInfo).ToList();

        /// <summary>
        /// Volumes are tested first; an extension is accepted only if IsApiCompatible, while a
        /// projection is accepted with no check on its parent link.
        /// </summary>
        public static MediaInfo ToMediaInfo(this IMediaSummaryContainer that)
        {
            if (that is IVolumeContainer vol) return vol.ToMediaInfo();

            if (that is IExtensionContainer ext && ext.IsApiCompatible()) return ext.ToMediaInfo();

            if (that is IProjectionContainer proj) return proj.ToMediaInfo();

            return new UnknownMediaInfo(that.Info.Guid, that.Info.Name, that.Info.CreationTimeStamp,
                                        that.Info.MediaDescriptor.LogicalName, that.Info.AnatomicRegions,
                                        that.Info.PatientGuid.Value);
        }

        /// <summary>
        /// Returns false for null instead of throwing, so the dispatcher can test any container.
        /// </summary>
        public static bool IsApiCompatible(this IExtensionContainer that)
            => that != null && that.Anchor is MediaSummaryTypes.Types.VolumeMediaSummary;

        public static ExtensionMediaInfo ToMediaInfo(this IExtensionContainer that)
        {
            // Public callers can skip IsApiCompatible, so the anchor is checked again and the
            // exception names both GUIDs and the actual parent type.
            if (!(that.Anchor is MediaSummaryTypes.Types.VolumeMediaSummary))
                throw new Exception($"Volume expected as parent for extension media with guid {that.Info.Guid}. Parent type is: {that.Anchor.GetType().Name}, parent GUID is: {that.Anchor.Guid}");

            // The parent volume info is built from the anchor summary's own fields, using
            // AnatomicRegionLight for its regions.
            return new ExtensionMediaInfo(parentMedia: new VolumeMediaInfo(that.Anchor.Guid,
                                                                          that.Anchor.Name,
                                                                          that.Anchor.CreationTimeStamp,
                                                                          that.Anchor.MediaDescriptor.LogicalName,
                                                                          that.Anchor.AnatomicRegionLight,
                                                                          that.Anchor.PatientGuid.Value),
                                          guid: that.Info.Guid,
                                          name: that.Info.Name,
                                          acquisitionOrImportTimeStamp: that.Info.CreationTimeStamp,
                                          descriptorLogicalName: that.Info.MediaDescriptor.LogicalName,
                                          anatomicRegions: that.Info.AnatomicRegions,
                                          patientGuid: that.Info.PatientGuid.Value);
        }

        public static VolumeMediaInfo ToMediaInfo(this IVolumeContainer that)
            => new VolumeMediaInfo(guid: that.Info.Guid,
                                   name: that.Info.Name,
                                   acquisitionOrImportTimeStamp: that.Info.CreationTimeStamp,
                                   descriptorLogicalName: that.Info.MediaDescriptor.LogicalName,
                                   anatomicRegions: that.Info.AnatomicRegions,
                                   patientGuid: that.Info.PatientGuid.Value);

        /// <summary>
        /// The parent comes from converting ParentLink through its own overload, so the parent kind
        /// is not checked here.
        /// </summary>
        private static ProjectionMediaInfo ToMediaInfo(this IProjectionContainer that)
            => new ProjectionMediaInfo(parentMedia: that.ParentLink.ToMediaInfo(),
                                       guid: that.Info.Guid,
                                       name: that.Info.Name,
                                       acquisitionOrImportTimeStamp: that.Info.CreationTimeStamp,
                                       descriptorLogicalName: that.Info.MediaDescriptor.LogicalName,
                                       anatomicRegions: that.Info.AnatomicRegions,
                                       patientGuid: that.Info.PatientGuid.Value);

        /// <summary>
        /// Maps each value by name; any other value, such as an integer cast to Sex, throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static Runtime.QueryService.Sex ToApiType(this Sex that)
        {
            switch (that)
            {
                case Sex.Unknown:
                    return Runtime.QueryService.Sex.Unknown;
                case Sex.Male:
                    return Runtime.QueryService.Sex.Male;
                case Sex.Female:
                    return Runtime.QueryService.Sex.Female;
                default:
                    throw new ArgumentOutOfRangeException(nameof(that));
            }
        }

        /// <summary>
        /// Meant to be assigned back to the flag: false returns true and marks the operation done,
        /// while true throws with the operation's name.
        /// </summary>
        public static bool AssertCalledOnce(this bool flag, string operationName)
        {
            if (flag) throw new Exception($"{operationName} can only be called once.");
            return true;
        }
    }
}

/*
 * Maps a media object, or its type, to a concrete MFType constant that fits a requested MFType
 * filter. The public overloads reduce their input to a System.Type and pass it on: models go to
 * the base-model resolver, and summary containers go to the container resolver. Each resolver
 * checks the source kind in the order raster, surface, volume. It then tries a fixed list of
 * candidate frame classes against the filter and returns the first one that fits. The projection
 * setting loaded at construction decides between frontal AP and PA, both in the resolvers and in
 * RequiresTypeConversion.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.Model.Contracts.Configuration;
using Evvovik.Sidexis.Business.Common.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Sidexis.Business.Common.MediaFrame
{
    public class MFTypeConfiguration
    {
        /// <summary>
        /// Loaded once in the constructor and kept for the instance's lifetime. CephProjectionType
        /// is read from it on every call that needs it.
        /// </summary>
        private readonly PresentationConfiguration _presentationConfiguration;

        public MFTypeConfiguration(IFenterixCategorizedConfiguration fenterixCategorizedConfiguration)
        {
            _presentationConfiguration = fenterixCategorizedConfiguration.LoadGlobalConfigurationFor<PresentationConfiguration>();
        }

        /// <summary>
        /// Passes MFTypes.Any as the filter. The result is therefore the first candidate in the
        /// resolver's order that is assignable to Any's runtime class.
        /// </summary>
        public bool TryDetermineMFType(IMediaSummaryContainer mediaSummaryContainer, out MFType type)
        {
            return TryDetermineMFType(mediaSummaryContainer, MFTypes.Any, out type);
        }

        public bool TryDetermineMFType(IMediaBaseModel baseModel, out MFType type)
        {
            return TryDetermineMFType(baseModel, MFTypes.Any, out type);
        }

        /// <summary>
        /// Uses the container's runtime type, so a derived container class is matched through the
        /// interfaces it implements.
        /// </summary>
        public bool TryDetermineMFType(IMediaSummaryContainer mediaSummaryContainer, MFType type, out MFType specificType)
        {
            var modelType = mediaSummaryContainer.GetType();
            return TryDetermineMFTypeBySummaryContainerType(modelType, type, out specificType);
        }

        public bool TryDetermineMFType(IMediaBaseModel baseModel, MFType type, out MFType specificType)
        {
            var modelType = baseModel.GetType();
            return TryDetermineMFTypeByMediaBaseModelType(modelType, type, out specificType);
        }

        /// <summary>
        /// Works from the compile-time type argument, not an instance. It can be called before any
        /// container exists, but a derived runtime type that implements other interfaces is not
        /// taken into account.
        /// </summary>
        public bool TryDetermineMFType<TMediaSummaryContainerModel>(MFType type, out MFType specificType)
            where TMediaSummaryContainerModel : IMediaSummaryContainer
        {
            var modelType = typeof(TMediaSummaryContainerModel);
            return TryDetermineMFTypeBySummaryContainerType(modelType, type, out specificType);
        }

        /// <summary>
        /// Filtering relies on the runtime class of the type argument, not on equality. A candidate
        /// class passes when it is the same as that class or derives from it, so a broad base class
        /// admits many candidates and the first in order wins. A null filter throws at GetType.
        /// When false is returned, specificType is null.
        /// </summary>
        private bool TryDetermineMFTypeByMediaBaseModelType(Type modelType, MFType type, out MFType specificType)
        {
            specificType = null;
            var mfType = type.GetType();
            // The source-kind checks run in sequence. A model implementing more than one of these
            // interfaces is handled only by the first branch it matches.
            if (typeof(IRasterImageModel).IsAssignableFrom(modelType))
            {
                if (mfType.IsAssignableFrom(typeof(MFTypeRasterImage)))
                {
                    specificType = MFTypes.RasterImage;
                    return true;
                }
                // Raster models can only yield RasterImage. A filter that excludes it fails here
                // without trying the later kinds.
                return false;
            }

            if (typeof(ISurfaceModel).IsAssignableFrom(modelType))
            {
                if (mfType.IsAssignableFrom(typeof(MFTypePerspective3D)))
                {
                    specificType = MFTypes.Perspective3D;
                    return true;
                }
                return false;
            }

            // Volume models support many frame kinds. The order below is the priority:
            // Perspective3D comes first, then Panorama, then the slice orientations, then the ceph
            // views. A filter admitting several of them gets the earliest match.
            if (typeof(IVolumeModel).IsAssignableFrom(modelType))
            {
                if (mfType.IsAssignableFrom(typeof(MFTypePerspective3D)))
                {
                    specificType = MFTypes.Perspective3D;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePanorama)))
                {
                    specificType = MFTypes.Panorama;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePlanarSliceSagittalFromRight)))
                {
                    specificType = MFTypes.PlanarSliceSagittalFromRight;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePlanarSliceSagittalFromLeft)))
                {
                    specificType = MFTypes.PlanarSliceSagittalFromLeft;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePlanarSliceAxialFromAbove)))
                {
                    specificType = MFTypes.PlanarSliceAxialFromAbove;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePlanarSliceAxialFromBelow)))
                {
                    specificType = MFTypes.PlanarSliceAxialFromBelow;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePlanarSliceCoronalFromFront)))
                {
                    specificType = MFTypes.PlanarSliceCoronalFromFront;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePlanarSliceCoronalFromBack)))
                {
                    specificType = MFTypes.PlanarSliceCoronalFromBack;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePlanarSliceLsa)))
                {
                    specificType = MFTypes.PlanarSliceLSA;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePlanarSliceTsa)))
                {
                    specificType = MFTypes.PlanarSliceTSA;
                    return true;
                }

                // The generic frontal ceph request is resolved to the projection configured
                // globally. For example, with CephProjectionType AP this yields
                // PlanarCephFrontalAP, and with any other value it yields PlanarCephFrontalPA.
                if (mfType.IsAssignableFrom(typeof(MFTypePlanarCephFrontal)))
                {
                    specificType = _presentationConfiguration.CephProjectionType == CephProjectionType.AP ? MFTypes.PlanarCephFrontalAP : (MFType)MFTypes.PlanarCephFrontalPA;
                    return true;
                }

                // These explicit AP and PA checks come after the generic frontal check. They are
                // reached only when the filter did not admit MFTypePlanarCephFrontal.
                if (mfType.IsAssignableFrom(typeof(MFTypePlanarCephFrontalAP)))
                {
                    specificType = MFTypes.PlanarCephFrontalAP;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePlanarCephFrontalPA)))
                {
                    specificType = MFTypes.PlanarCephFrontalPA;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePlanarCephLateralFromRight)))
                {
                    specificType = MFTypes.PlanarCephLateralFromRight;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePlanarCephLateralFromLeft)))
                {
                    specificType = MFTypes.PlanarCephLateralFromLeft;
                    return true;
                }
            }

            // Reached when the volume filter matched no candidate, or when the model implements
            // none of the three interfaces.
            return false;
        }

        /// <summary>
        /// Mirrors the base-model resolver with container interfaces in place of model interfaces.
        /// The two candidate lists and their order must be kept in step, or the same media would
        /// resolve differently depending on which overload is called.
        /// </summary>
        private bool TryDetermineMFTypeBySummaryContainerType(Type summaryContainerType, MFType type, out MFType specificType)
        {
            specificType = null;
            var mfType = type.GetType();
            // As in the model path, the raster, surface and volume checks run in this order, so
            // the first interface matched decides the branch.
            if (typeof(IRasterImageContainer).IsAssignableFrom(summaryContainerType))
            {
                if (mfType.IsAssignableFrom(typeof(MFTypeRasterImage)))
                {
                    specificType = MFTypes.RasterImage;
                    return true;
                }
                return false;
            }

            if (typeof(ISurfaceContainer).IsAssignableFrom(summaryContainerType))
            {
                if (mfType.IsAssignableFrom(typeof(MFTypePerspective3D)))
                {
                    specificType = MFTypes.Perspective3D;
                    return true;
                }
                return false;
            }

            if (typeof(IVolumeContainer).IsAssignableFrom(summaryContainerType))
            {
                if (mfType.IsAssignableFrom(typeof(MFTypePerspective3D)))
                {
                    specificType = MFTypes.Perspective3D;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePanorama)))
                {
                    specificType = MFTypes.Panorama;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePlanarSliceSagittalFromRight)))
                {
                    specificType = MFTypes.PlanarSliceSagittalFromRight;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePlanarSliceSagittalFromLeft)))
                {
                    specificType = MFTypes.PlanarSliceSagittalFromLeft;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePlanarSliceAxialFromAbove)))
                {
                    specificType = MFTypes.PlanarSliceAxialFromAbove;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePlanarSliceAxialFromBelow)))
                {
                    specificType = MFTypes.PlanarSliceAxialFromBelow;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePlanarSliceCoronalFromFront)))
                {
                    specificType = MFTypes.PlanarSliceCoronalFromFront;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePlanarSliceCoronalFromBack)))
                {
                    specificType = MFTypes.PlanarSliceCoronalFromBack;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePlanarSliceLsa)))
                {
                    specificType = MFTypes.PlanarSliceLSA;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePlanarSliceTsa)))
                {
                    specificType = MFTypes.PlanarSliceTSA;
                    return true;
                }

                // Same projection-dependent choice as in the model resolver. It reads the
                // configuration loaded at construction.
                if (mfType.IsAssignableFrom(typeof(MFTypePlanarCephFrontal)))
                {
                    specificType = _presentationConfiguration.CephProjectionType == CephProjectionType.AP ? MFTypes.PlanarCephFrontalAP : (MFType)MFTypes.PlanarCephFrontalPA;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePlanarCephFrontalAP)))
                {
                    specificType = MFTypes.PlanarCephFrontalAP;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePlanarCephFrontalPA)))
                {
                    specificType = MFTypes.PlanarCephFrontalPA;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePlanarCephLateralFromRight)))
                {
                    specificType = MFTypes.PlanarCephLateralFromRight;
                    return true;
                }

                if (mfType.IsAssignableFrom(typeof(MFTypePlanarCephLateralFromLeft)))
                {
                    specificType = MFTypes.PlanarCephLateralFromLeft;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tells callers whether a frontal ceph type disagrees with the configured projection and,
        /// if so, which type to use instead. For example, with CephProjectionType AP, passing
        /// PlanarCephFrontalPA returns true and sets targetType to PlanarCephFrontalAP. Passing
        /// PlanarCephFrontalAP returns false with targetType null.
        /// </summary>
        public bool RequiresTypeConversion(MFType type, out MFType targetType)
        {
            targetType = null;
            // The is checks also match subclasses of the AP and PA classes. Any other type,
            // including lateral ceph views, falls through to false.
            if (_presentationConfiguration.CephProjectionType == CephProjectionType.AP && type is MFTypePlanarCephFrontalPA)
            {
                targetType = MFTypes.PlanarCephFrontalAP;
                return true;
            }

            if (_presentationConfiguration.CephProjectionType == CephProjectionType.PA && type is MFTypePlanarCephFrontalAP)
            {
                targetType = MFTypes.PlanarCephFrontalPA;
                return true;
            }

            return false;
        }
    }
}

/*
 * Converts between frame type objects, volume projection kinds, slice orientations and display
 * labels. ToTextResource maps a frame type to its resource label through a lookup filled once in
 * the static constructor. ToVolumeProjectionType and ToOrientedRectangle classify a frame type by
 * its class hierarchy, while ToMFType goes the other way, from a projection kind to one
 * representative frame type. GetMFType derives the frame type of a media frame model: models that
 * are not volume projections become RasterImage, and slice-like projections are refined by
 * GetMFTypeOfSlice from the model interface and its slice orientation.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions.Media;
using Evvovik.Sidexis.Common.Resources.Properties;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    public static class MFTypeExtensions
    {
        /// <summary>
        /// Label lookup keyed by the shared MFTypes instances; MFTypes.Any and MFTypes.Planar are
        /// not among its keys.
        /// </summary>
        private static readonly IDictionary<MFType, string> _textLookup;

        /// <summary>
        /// Resource strings are read once, on the first use of this class, and the stored values
        /// are reused on every later call.
        /// </summary>
        static MFTypeExtensions()
        {
            _textLookup = new Dictionary<MFType, string>
            {
                { MFTypes.PlanarSlice, MFTypeResources.Label_Slice },
                { MFTypes.PlanarSliceAxial, MFTypeResources.Label_Slice_Axial },
                { MFTypes.PlanarSliceAxialFromAbove, MFTypeResources.Label_Slice_Axial_FromAbove },
                { MFTypes.PlanarSliceAxialFromBelow, MFTypeResources.Label_Slice_Axial_FromBelow },
                { MFTypes.PlanarSliceSagittal, MFTypeResources.Label_Slice_Sagittal },
                { MFTypes.PlanarSliceSagittalFromLeft, MFTypeResources.Label_Slice_Sagittal_FromLeft },
                { MFTypes.PlanarSliceSagittalFromRight, MFTypeResources.Label_Slice_Sagittal_FromRight },
                { MFTypes.PlanarSliceCoronal, MFTypeResources.Label_Slice_Coronal },
                { MFTypes.PlanarSliceCoronalFromBack, MFTypeResources.Label_Slice_Coronal_FromBack },
                { MFTypes.PlanarSliceCoronalFromFront, MFTypeResources.Label_Slice_Coronal_FromFront },
                { MFTypes.PlanarCeph, MFTypeResources.Label_Ceph },
                { MFTypes.PlanarCephFrontal, MFTypeResources.Label_Ceph_Frontal },
                { MFTypes.PlanarCephFrontalAP, MFTypeResources.Label_Ceph_Frontal_AP },
                { MFTypes.PlanarCephFrontalPA, MFTypeResources.Label_Ceph_Frontal_PA },
                { MFTypes.PlanarCephLateral, MFTypeResources.Label_Ceph_Lateral },
                { MFTypes.PlanarCephLateralFromLeft, MFTypeResources.Label_Ceph_Lateral_FromLeft },
                { MFTypes.PlanarCephLateralFromRight, MFTypeResources.Label_Ceph_Lateral_FromRight },
                { MFTypes.PlanarSliceLSA, MFTypeResources.Label_Slice_LSA },
                { MFTypes.PlanarSliceTSA, MFTypeResources.Label_Slice_TSA },
                { MFTypes.Panorama, MFTypeResources.Label_Panorama },
                { MFTypes.Perspective3D, MFTypeResources.Label_Perspective3D },
                { MFTypes.RasterImage, MFTypeResources.Label_RasterImage },
            };
        }

        public static String ToTextResource(this MFType type)
        {
            String name;

            if (_textLookup.TryGetValue(type, out name))
            {
                return name;
            }

            // Any type without an entry yields an empty string rather than an exception.
            return String.Empty;
        }

        /// <summary>
        /// Tests run from the broader class checks inward; LSA and TSA are tested only after a type
        /// has matched MFTypePlanarSlice, giving SliceCurved while every other planar slice gives
        /// Slice.
        /// </summary>
        public static VolumeProjectionType ToVolumeProjectionType(this MFType type)
        {
            if (type is MFTypePlanarSlice)
            {
                if (type is MFTypePlanarSliceLsa || type is MFTypePlanarSliceTsa)
                {
                    return VolumeProjectionType.SliceCurved;
                }
                return VolumeProjectionType.Slice;
            }
            if (type is MFTypePlanarCeph)
            {
                return VolumeProjectionType.ThickSlice;
            }
            if (type is MFTypePanorama)
            {
                return VolumeProjectionType.Panorama;
            }
            // Anything that is not a planar slice, planar ceph or panorama, such as the base
            // MFTypes.Any instance, falls through to Perspective3D.
            return VolumeProjectionType.Perspective3D;
        }

        /// <summary>
        /// Maps a directional slice or ceph type to its orientation: from above, from front, AP and
        /// from right give the unflipped Axial, Coronal and Sagittal, and the opposite directions
        /// give the flipped ones. LSA counts as Coronal and TSA as Sagittal.
        /// </summary>
        public static OrientedRectangle ToOrientedRectangle(this MFType mfType)
        {
            if (mfType is MFTypePlanarSliceAxialFromAbove)
            {
                return OrientedRectangle.Axial;
            }
            if (mfType is MFTypePlanarSliceAxialFromBelow)
            {
                return OrientedRectangle.FlippedAxial;
            }
            if (mfType is MFTypePlanarSliceCoronalFromFront || mfType is MFTypePlanarCephFrontalAP ||
                mfType is MFTypePlanarSliceLsa)
            {
                return OrientedRectangle.Coronal;
            }
            if (mfType is MFTypePlanarSliceCoronalFromBack || mfType is MFTypePlanarCephFrontalPA)
            {
                return OrientedRectangle.FlippedCoronal;
            }
            if (mfType is MFTypePlanarSliceSagittalFromRight || mfType is MFTypePlanarCephLateralFromRight ||
                mfType is MFTypePlanarSliceTsa)
            {
                return OrientedRectangle.Sagittal;
            }
            if (mfType is MFTypePlanarSliceSagittalFromLeft || mfType is MFTypePlanarCephLateralFromLeft)
            {
                return OrientedRectangle.FlippedSagittal;
            }
            // Undirected types, such as the base MFTypes.Any instance, reach this throw, so
            // callers must pass a directional type.
            throw new FenterixInvalidArgumentException(mfType.ToString());
        }

        /// <summary>
        /// Picks one representative per projection kind and loses direction: SliceCurved always
        /// becomes TSA, never LSA, and ThickSlice becomes the undirected PlanarCeph.
        /// </summary>
        public static MFType ToMFType(this VolumeProjectionType type)
        {
            switch (type)
            {
                case VolumeProjectionType.Panorama:
                    return MFTypes.Panorama;
                case VolumeProjectionType.Slice:
                    return MFTypes.PlanarSlice;
                case VolumeProjectionType.SliceCurved:
                    return MFTypes.PlanarSliceTSA;
                case VolumeProjectionType.ThickSlice:
                    return MFTypes.PlanarCeph;
                case VolumeProjectionType.Perspective3D:
                    return MFTypes.Perspective3D;
                // Unknown projection kinds fall back to Perspective3D here, whereas GetMFType
                // throws for them.
                default:
                    return MFTypes.Perspective3D;
            }
        }

        /// <summary>
        /// Models that do not implement IMediaFrameVolProjection, null included since the as cast
        /// then yields null, are reported as RasterImage.
        /// </summary>
        public static MFType GetMFType(this IMediaFrameModel model)
        {
            IMediaFrameVolProjection volumeProjection = model as IMediaFrameVolProjection;
            if (volumeProjection != null)
            {
                VolumeProjectionType projectionType = volumeProjection.ProjectionType;
                switch (projectionType)
                {
                    case VolumeProjectionType.Panorama:
                        return MFTypes.Panorama;
                    case VolumeProjectionType.Slice:
                    case VolumeProjectionType.ThickSlice:
                    case VolumeProjectionType.SliceCurved:
                        // The cast requires every Slice, ThickSlice or SliceCurved projection to
                        // also implement IMediaFrameVolSliceProjection; otherwise an
                        // InvalidCastException is thrown here.
                        return GetMFTypeOfSlice((IMediaFrameVolSliceProjection)model);
                    case VolumeProjectionType.Perspective3D:
                        return MFTypes.Perspective3D;
                    default:
                        throw new Exception("Internal error, unexpected VolumeProjectionType: " + projectionType);
                }
            }
            return MFTypes.RasterImage;
        }

        /// <summary>
        /// Decides by model interface first and orientation second, mirroring ToOrientedRectangle:
        /// for example a thick slice with Coronal orientation yields PlanarCephFrontalAP, which
        /// ToOrientedRectangle maps back to Coronal.
        /// </summary>
        private static MFType GetMFTypeOfSlice(IMediaFrameVolSliceProjection mediaFrameModel)
        {
            OrientedRectangle sliceOrientation = mediaFrameModel.Slice;
            // Thick slices are tested before plain slices, so a model implementing both interfaces
            // is classified as ceph.
            if (mediaFrameModel is IMediaFrameVolThickSliceModel)
            {
                if (sliceOrientation.Equals(OrientedRectangle.Sagittal))
                {
                    return MFTypes.PlanarCephLateralFromRight;
                }
                if (sliceOrientation.Equals(OrientedRectangle.FlippedSagittal))
                {
                    return MFTypes.PlanarCephLateralFromLeft;
                }
                if (sliceOrientation.Equals(OrientedRectangle.Coronal))
                {
                    return MFTypes.PlanarCephFrontalAP;
                }
                if (sliceOrientation.Equals(OrientedRectangle.FlippedCoronal))
                {
                    return MFTypes.PlanarCephFrontalPA;
                }
                // A thick slice with any other orientation, such as Axial, gets the undirected
                // PlanarCeph.
                return MFTypes.PlanarCeph;
            }
            if (mediaFrameModel is IMediaFrameVolSliceModel)
            {
                if (sliceOrientation.Equals(OrientedRectangle.Axial))
                {
                    return MFTypes.PlanarSliceAxialFromAbove;
                }
                if (sliceOrientation.Equals(OrientedRectangle.FlippedAxial))
                {
                    return MFTypes.PlanarSliceAxialFromBelow;
                }
                if (sliceOrientation.Equals(OrientedRectangle.Coronal))
                {
                    return MFTypes.PlanarSliceCoronalFromFront;
                }
                if (sliceOrientation.Equals(OrientedRectangle.FlippedCoronal))
                {
                    return MFTypes.PlanarSliceCoronalFromBack;
                }
                if (sliceOrientation.Equals(OrientedRectangle.Sagittal))
                {
                    return MFTypes.PlanarSliceSagittalFromRight;
                }
                if (sliceOrientation.Equals(OrientedRectangle.FlippedSagittal))
                {
                    return MFTypes.PlanarSliceSagittalFromLeft;
                }
                // A plain slice with an orientation other than the six listed stays the undirected
                // PlanarSlice.
                return MFTypes.PlanarSlice;
            }
            else if (mediaFrameModel is IMediaFrameVolSliceCurvedModel)
            {
                // Both coronal orientations collapse to LSA and both sagittal ones to TSA, so the
                // flip is lost; ToOrientedRectangle maps them back to the unflipped Coronal and
                // Sagittal.
                if (sliceOrientation.Equals(OrientedRectangle.Coronal) ||
                    sliceOrientation.Equals(OrientedRectangle.FlippedCoronal))
                {
                    return MFTypes.PlanarSliceLSA;
                }
                if (sliceOrientation.Equals(OrientedRectangle.Sagittal) ||
                    sliceOrientation.Equals(OrientedRectangle.FlippedSagittal))
                {
                    return MFTypes.PlanarSliceTSA;
                }
            }
            // Reached by a curved slice with any other orientation, such as Axial, or by a model
            // implementing none of the three slice model interfaces.
            throw new Exception("Internal error, unexpected VolumeSliceProjectionType: " + mediaFrameModel);
        }
    }
}

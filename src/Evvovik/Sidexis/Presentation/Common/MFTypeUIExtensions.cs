/*
 * Maps each media frame type to the UI icon resource string shown for it. The lookup is filled
 * once in the static constructor and read by the ToIconUri extension method. Orientation variants
 * share the icon of their base view, and a few general types map to null. So a caller can get null
 * for a known type and an empty string for an unknown one.
 */
using System.Collections.Generic;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Common.Resources.Properties;

namespace Evvovik.Sidexis.Presentation.Common
{
    public static class MFTypeUIExtensions
    {
        /// <summary>
        /// Keys are matched with MFType's own equality, since the dictionary is built without a
        /// custom comparer.
        /// </summary>
        private static readonly IDictionary<MFType, string> _iconLookup;

        static MFTypeUIExtensions()
        {
            // Each key may appear only once, because the collection initializer calls Add; a
            // repeated type would throw and fail type initialization.
            _iconLookup = new Dictionary<MFType, string>
              {
                 {MFTypes.PlanarSlice, null},
                 {MFTypes.PlanarSliceAxial, UIResources.Icon_AxialSliceView},
                 {MFTypes.PlanarSliceAxialFromAbove, UIResources.Icon_AxialSliceView},
                 {MFTypes.PlanarSliceAxialFromBelow, UIResources.Icon_AxialSliceView},
                 {MFTypes.PlanarSliceSagittal, UIResources.Icon_SagittalSliceView},
                 {MFTypes.PlanarSliceSagittalFromLeft, UIResources.Icon_SagittalSliceView},
                 {MFTypes.PlanarSliceSagittalFromRight, UIResources.Icon_SagittalSliceView},
                 {MFTypes.PlanarSliceCoronal, UIResources.Icon_CoronalSliceView},            
                 {MFTypes.PlanarSliceCoronalFromBack, UIResources.Icon_CoronalSliceView},
                 {MFTypes.PlanarSliceCoronalFromFront, UIResources.Icon_CoronalSliceView},
                 {MFTypes.PlanarCeph, null},
                 {MFTypes.PlanarCephFrontal, null},
                 {MFTypes.PlanarCephFrontalAP, UIResources.Icon_CephAPView},
                 {MFTypes.PlanarCephFrontalPA, UIResources.Icon_CephPAView},      
                 {MFTypes.PlanarCephLateral, UIResources.Icon_CephLateralView},
                 {MFTypes.PlanarCephLateralFromLeft, UIResources.Icon_CephLateralView},
                 {MFTypes.PlanarCephLateralFromRight, UIResources.Icon_CephLateralView},
                 {MFTypes.PlanarSliceLSA, UIResources.Icon_LSAView},
                 {MFTypes.PlanarSliceTSA, UIResources.Icon_TSAView},
                 {MFTypes.Panorama, UIResources.Icon_PanoramaView},
                 {MFTypes.Perspective3D, UIResources.Icon_3DView},
                 {MFTypes.RasterImage, UIResources.Icon_2DView},
              };
        }

        public static string ToIconUri(this MFType type)
        {           
            string iconUri;
            // A type listed with null, such as PlanarCeph, returns null here rather than
            // string.Empty.
            if (_iconLookup.TryGetValue(type, out iconUri))
                return iconUri;

            return string.Empty;
        }
    }
}

using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Tools.Extensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;

namespace Evvovik.Business.Imaging3D
{
    /// <summary>
    /// Extensions for media frame models and their position guides
    /// </summary>
    internal static class IMediaFrameModelExtensions
    {
        /// <summary>
        /// Panorama and thick-slice frames map to Thick, plain and curved slices to Thin; any other
        /// frame type is not listed here.
        /// </summary>
        private static IDictionary<System.Type, ProjectionType> _configuration = new Dictionary<System.Type, ProjectionType>()
        {
              { typeof(IMediaFrameVolPanoramaModel), ProjectionType.Thick }
            , { typeof(IMediaFrameVolThickSliceModel), ProjectionType.Thick }
            , { typeof(IMediaFrameVolSliceModel), ProjectionType.Thin }
            , { typeof(IMediaFrameVolSliceCurvedModel), ProjectionType.Thin }
        };

        /// <summary>
        /// Mapping a IMediaFrame to the corresponding ProjectionType.
        /// </summary>
        /// <param name="mediaFrameModel"></param>
        /// <returns>ProjectionType</returns>
        public static ProjectionType ToProjectionType(this IMediaFrameModel mediaFrameModel)
        {
            // Matches by interface name only, so the first dictionary key whose name the frame
            // type implements wins; a frame matching none yields Unknown.
            var key = _configuration.Keys.FirstOrDefault(i => mediaFrameModel.GetType().GetInterface(i.Name) != null);

            return key == null ? ProjectionType.Unknown : _configuration[key];
        }

        /// <summary>
        /// Initialize positionGuide initially.
        /// </summary>
        /// <param name="mediaFrames"></param>
        /// <param name="isFocusPointEnabled">should positionGuide be active</param>
        public static void InitializePositionGuides(this IEnumerable<IMediaFrameModel> mediaFrames, bool isFocusPointEnabled)
        {
            // Focus points and panorama curves count as position guides; every one of them gets
            // the same hidden state, whatever it was before.
            mediaFrames.SelectMany(i => i.Annotations.Where(x => x is FocusPointAnnotationModel || x is PanoramaCurveAnnotationModel))
                .ForEach(i => i.IsHidden = !isFocusPointEnabled);
        }

        /// <summary>
        /// Iterate over collection of IMediaFrameModels and check if position guides exist and are all visible.
        /// </summary>
        /// <param name="mediaFrames"></param>
        /// <returns></returns>
        public static bool ArePositionGuidesActivated(this IEnumerable<IMediaFrameModel> mediaFrames)
        {
            // An empty set of guides must report false, which is why presence is checked first:
            // All on an empty sequence would return true.
            return mediaFrames.ContainsPositionGuideAnnotations()
                && mediaFrames.SelectMany(i => i.Annotations.Where(x => x is FocusPointAnnotationModel || x is PanoramaCurveAnnotationModel))                
                .All(i => !i.IsHidden);
        }

        /// <summary>
        /// True when at least one frame carries a focus point or panorama curve annotation.
        /// </summary>
        private static bool ContainsPositionGuideAnnotations(this IEnumerable<IMediaFrameModel> mediaFrames)            
        {
            return mediaFrames.SelectMany(i => i.Annotations.Where(x => x is FocusPointAnnotationModel || x is PanoramaCurveAnnotationModel))
                .IsNotNullOrEmpty();
        }
    }
}

/*
 * Builds API media frame snapshots that show a finding's stored view of a media item. Each typed
 * Create method makes a blank frame model of one fixed type, checks that the frame accepts the
 * media and binds it, then finds the finding among that media's findings by Guid. It copies zoom,
 * display focus or focus point position from the finding's view focus onto the frame, then
 * converts the frame with the snapshot converter. The untyped CreateMediaFrameSnapshot instead
 * takes the frame type from the finding's logical view type name and lets the Sidexis factory
 * build the frame.
 */
using System;
using System.Linq;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions.Media;
using Evvovik.Api.Common.V2.Finding;
using Evvovik.Api.Common.V2.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;

namespace Evvovik.Api.Common.V2.Internal.MediaFrame
{
    using Finding = Evvovik.Api.Common.V2.Finding;

    /// <summary>
    /// Factory for the creation of <see cref="MediaFrameSnapshot"/>s of <see cref="Finding"/>s.
    /// </summary>
    internal class MediaFrameForFindingFactory : IMediaFrameForFindingFactory
    {
        /// <summary>
        /// Creates empty frame models of a requested type, for the typed methods and for
        /// CanCreateMediaFrameSnapshot.
        /// </summary>
        private readonly IMediaFrameFactory _mediaFrameFactory;
        private readonly MediaFrameSnapshotConverter _mediaFrameSnapshotConverter;
        private readonly IMediaManager _mediaManager;
        private readonly IFindingManager _findingManager;
        /// <summary>
        /// Builds a frame from a type looked up by name; only CreateMediaFrameSnapshot uses it.
        /// </summary>
        private readonly ISidexisMediaFrameFactory _sidexisMediaFrameFactory;

        /// <summary>Initializes a new instance of the <see cref="MediaFrameForFindingFactory" /> class.</summary>
        /// <param name="mediaFrameFactory">The media frame factory.</param>
        /// <param name="mediaFrameSnapshotConverter">The media frame snapshot converter.</param>
        /// <param name="mediaManager">The media manager.</param>
        /// <param name="findingManager">The finding manager.</param>
        /// <param name="sidexisMediaFrameFactory">The media frame factory.</param>
        public MediaFrameForFindingFactory(IMediaFrameFactory mediaFrameFactory, MediaFrameSnapshotConverter mediaFrameSnapshotConverter, IMediaManager mediaManager, IFindingManager findingManager, ISidexisMediaFrameFactory sidexisMediaFrameFactory)
        {
            _mediaFrameFactory = mediaFrameFactory;
            _mediaFrameSnapshotConverter = mediaFrameSnapshotConverter;
            _mediaManager = mediaManager;
            _findingManager = findingManager;
            _sidexisMediaFrameFactory = sidexisMediaFrameFactory;
        }

        /// <summary>
        /// Checks whether the media frame factory can create the given snapshot type for the given <paramref name="media"/>
        /// </summary>
        /// <param name="media">The media.</param>
        /// <param name="mediaFrameSnapshotType">Type of the media frame snapshot.</param>
        public bool CanCreateMediaFrameSnapshot(Guid media, Type mediaFrameSnapshotType)
        {
            // A blank frame is made only to ask whether it accepts the media; it is never bound to
            // the media or returned, unlike in CreateMediaFrameModel.
            IMediaFrameModel frame = _mediaFrameFactory.CreateNew(mediaFrameSnapshotType);
            IMediaBaseModel mediaModel = _mediaManager.GetMediaModel<IMediaBaseModel>(media);
            return DoesMediaFrameAcceptMedia(frame, mediaModel);
        }

        /// <summary>
        /// Creates the media frame snapshot of a finding's media.
        /// </summary>
        /// <param name="media">The media.</param>
        /// <param name="finding">The finding.</param>
        public MediaFrameSnapshot CreateMediaFrameSnapshot(Guid media, Finding.Finding finding)
        {
            // The media model is loaded directly here, so the finding lookup uses it before any
            // frame exists.
            IMediaBaseModel mediaModel = _mediaManager.GetMediaModel<IMediaBaseModel>(media);
            IFindingModel findingModel = CreateFindingModel(finding, mediaModel);
            
            // The frame type comes from the finding's recorded logical view type name, not from
            // the caller, and no Accepts check is made before the frame is built.
            var mfType = MFTypes._nameToType[findingModel.ViewFocus.LogicalViewTypeName];
            IMediaFrameModel mediaFrameModel = _sidexisMediaFrameFactory.CreateFrame(mediaModel, mfType);
                
            // ShowFocusPoint applies whichever view settings match the frame's model type, so this
            // one method covers every frame kind the typed methods handle.
            ShowFocusPoint(mediaFrameModel, findingModel);

            return _mediaFrameSnapshotConverter.ToApi(mediaFrameModel);
        }

        /// <summary>
        /// Copies the finding's view focus onto the frame according to its model interfaces. The
        /// checks are separate ifs, not else-ifs, so a model implementing several interfaces gets
        /// every matching group in order, and a model matching none is left unchanged. For example,
        /// a volume slice frame receives zoom, position and display focus, while a thick slice
        /// frame receives only zoom and display focus.
        /// </summary>
        private static void ShowFocusPoint(IMediaFrameModel mediaFrameModel, IFindingModel findingModel)
        {
            if (mediaFrameModel is IMediaFrameRasterImageModel)
            {
                mediaFrameModel.SetDisplayFocus(findingModel.ViewFocus.DisplayFocus);
                mediaFrameModel.Zoom = findingModel.ViewFocus.Zoom;
            }
            if (mediaFrameModel is IMediaFrameVolPanoramaModel)
            {
                mediaFrameModel.SetPosition(findingModel.ViewFocus.FocusPointPosition);
            }
            if (mediaFrameModel is IMediaFrameVol3DModel)
            {
                mediaFrameModel.SetPosition(findingModel.ViewFocus.FocusPointPosition);
            }
            if (mediaFrameModel is IMediaFrameVolSliceModel)
            {
                mediaFrameModel.Zoom = findingModel.ViewFocus.Zoom;
                mediaFrameModel.SetPosition(findingModel.ViewFocus.FocusPointPosition);
                mediaFrameModel.SetDisplayFocus(findingModel.ViewFocus.DisplayFocus);
            }
            if (mediaFrameModel is IMediaFrameVolThickSliceModel)
            {
                mediaFrameModel.Zoom = findingModel.ViewFocus.Zoom;
                mediaFrameModel.SetDisplayFocus(findingModel.ViewFocus.DisplayFocus);
            }
            if (mediaFrameModel is IMediaFrameVolSliceCurvedModel)
            {
                mediaFrameModel.SetPosition(findingModel.ViewFocus.FocusPointPosition);
            }
        }
          
        /// <summary>
        /// Creates the media frame snapshot of a finding's media.
        /// </summary>
        /// <param name="media">The media.</param>
        /// <param name="finding">The finding.</param>
        public RasterImageMediaFrameSnapshot CreateRasterImageMediaFrameSnapshot(Guid media, Finding.Finding finding)
        {
            // CreateMediaFrameModel sets MediaRoot, so the finding is looked up among this media's
            // findings; media the raster frame does not accept throws NotSupportedException before
            // any finding lookup.
            IMediaFrameModel mediaFrameModel = CreateMediaFrameModel(media, typeof (IMediaFrameRasterImageModel));
            IFindingModel findingModel = CreateFindingModel(finding, mediaFrameModel.MediaRoot);

            mediaFrameModel.SetDisplayFocus(findingModel.ViewFocus.DisplayFocus);
            mediaFrameModel.Zoom = findingModel.ViewFocus.Zoom;

            // The as cast yields null, not an exception, if the converter returns a different
            // snapshot type.
            return _mediaFrameSnapshotConverter.ToApi(mediaFrameModel) as RasterImageMediaFrameSnapshot;
        }

        /// <summary>
        /// Creates the media frame snapshot of a finding's media.
        /// </summary>
        /// <param name="media">The media.</param>
        /// <param name="finding">The finding.</param>
        public PanoramaMediaFrameSnapshot CreatePanoramaMediaFrameSnapshot(Guid media, Finding.Finding finding)
        {
            IMediaFrameModel mediaFrameModel = CreateMediaFrameModel(media, typeof(IMediaFrameVolPanoramaModel));
            IFindingModel findingModel = CreateFindingModel(finding, mediaFrameModel.MediaRoot);

            // Panorama frames take only the focus point position; the finding's zoom and display
            // focus are not applied.
            mediaFrameModel.SetPosition(findingModel.ViewFocus.FocusPointPosition);

            return _mediaFrameSnapshotConverter.ToApi(mediaFrameModel) as PanoramaMediaFrameSnapshot;
        }

        /// <summary>
        /// Creates the media frame snapshot of a finding's media.
        /// </summary>
        /// <param name="media">The media.</param>
        /// <param name="finding">The finding.</param>
        public Vol3DMediaFrameSnapshot CreateVol3DMediaFrameSnapshot(Guid media, Finding.Finding finding)
        {
            IMediaFrameModel mediaFrameModel = CreateMediaFrameModel(media, typeof(IMediaFrameVol3DModel));
            IFindingModel findingModel = CreateFindingModel(finding, mediaFrameModel.MediaRoot);

            // As with panorama, 3D frames take only the focus point position.
            mediaFrameModel.SetPosition(findingModel.ViewFocus.FocusPointPosition);

            return _mediaFrameSnapshotConverter.ToApi(mediaFrameModel) as Vol3DMediaFrameSnapshot;
        }

        /// <summary>
        /// Creates the media frame snapshot of a finding's media.
        /// </summary>
        /// <param name="media">The media.</param>
        /// <param name="finding">The finding.</param>
        public VolSliceMediaFrameSnapshot CreateVolSliceMediaFrameSnapShot(Guid media, Finding.Finding finding)
        {
            IMediaFrameModel mediaFrameModel = CreateMediaFrameModel(media, typeof(IMediaFrameVolSliceModel));
            IFindingModel findingModel = CreateFindingModel(finding, mediaFrameModel.MediaRoot);

            // The orientation depends only on the finding, so it can be computed before the frame
            // is changed; view types that cannot give one fall back to axial.
            var orientedRectangle = GetOriginalSliceOrientation(findingModel);
            
            mediaFrameModel.Zoom = findingModel.ViewFocus.Zoom;
            mediaFrameModel.SetPosition(findingModel.ViewFocus.FocusPointPosition);
            mediaFrameModel.SetDisplayFocus(findingModel.ViewFocus.DisplayFocus);

            var mediaFrameSnapshot = _mediaFrameSnapshotConverter.ToApi(mediaFrameModel) as VolSliceMediaFrameSnapshot;
            // The converted snapshot is rebuilt so that every value stays as converted except the
            // slice, which becomes a plane spanned by the orientation's U and V axes through the
            // finding's focus point.
            mediaFrameSnapshot = new VolSliceMediaFrameSnapshot(
                mediaFrameSnapshot.ReferencedFrame, 
                mediaFrameSnapshot.FrameSize, 
                mediaFrameSnapshot.Panning,
                mediaFrameSnapshot.Contrast,
                mediaFrameSnapshot.Brightness,
                mediaFrameSnapshot.Gamma, 
                mediaFrameSnapshot.MediaRootGuid,
                mediaFrameSnapshot.Resolution,
                new Slice(orientedRectangle.U, orientedRectangle.V, findingModel.ViewFocus.FocusPointPosition),
                mediaFrameSnapshot.SliceOrientation);
            
            return mediaFrameSnapshot;
        }

        /// <summary>
        /// Creates the media frame snapshot of a finding's media.
        /// </summary>
        /// <param name="media">The media.</param>
        /// <param name="finding">The finding.</param>
        public ThickSliceMediaFrameSnapshot CreateThickSliceMediaFrameSnapshot(Guid media, Finding.Finding finding)
        {
            IMediaFrameModel mediaFrameModel = CreateMediaFrameModel(media, typeof(IMediaFrameVolThickSliceModel));
            IFindingModel findingModel = CreateFindingModel(finding, mediaFrameModel.MediaRoot);
            // Thick slice frames take zoom and display focus but no position, unlike the thin
            // slice variant.
            mediaFrameModel.Zoom = findingModel.ViewFocus.Zoom;
            mediaFrameModel.SetDisplayFocus(findingModel.ViewFocus.DisplayFocus);

            return _mediaFrameSnapshotConverter.ToApi(mediaFrameModel) as ThickSliceMediaFrameSnapshot;
        }

        /// <summary>
        /// Creates the media frame snapshot of a finding's media.
        /// </summary>
        /// <param name="media">The media.</param>
        /// <param name="finding">The finding.</param>
        public CurvedSliceMediaFrameSnapshot CreateCurvedSliceMediaFrameSnapshot(Guid media, Finding.Finding finding)
        {
            IMediaFrameModel mediaFrameModel = CreateMediaFrameModel(media, typeof(IMediaFrameVolSliceCurvedModel));
            IFindingModel findingModel = CreateFindingModel(finding, mediaFrameModel.MediaRoot);

            // Curved slice frames take only the focus point position.
            mediaFrameModel.SetPosition(findingModel.ViewFocus.FocusPointPosition);

            return _mediaFrameSnapshotConverter.ToApi(mediaFrameModel) as CurvedSliceMediaFrameSnapshot;
        }

        private static bool DoesMediaFrameAcceptMedia(IMediaFrameModel mediaFrameModel, IMediaBaseModel mediaBaseModel)
        {
            return mediaFrameModel.Accepts(mediaBaseModel);
        }

        /// <summary>
        /// Creates a blank frame of the given type, loads the media by Guid, and binds the media
        /// only if the frame accepts it. Otherwise it throws a NotSupportedException naming both
        /// the Guid and the type, so callers never receive a frame without a MediaRoot.
        /// </summary>
        private IMediaFrameModel CreateMediaFrameModel(Guid media, Type typeOfFrameToCreate)
        {
            IMediaFrameModel frame = _mediaFrameFactory.CreateNew(typeOfFrameToCreate);
            IMediaBaseModel mediaModel = _mediaManager.GetMediaModel<IMediaBaseModel>(media);

            if (!DoesMediaFrameAcceptMedia(frame, mediaModel))
            {
                throw new NotSupportedException( $"The media with guid '{media}' is not supported by media frame type '{typeOfFrameToCreate}'");
            }

            // Binding comes after the check, so rejected media is never attached to the frame.
            frame.MediaRoot = mediaModel;

            return frame;
        }

        /// <summary>
        /// Matches the finding by Guid among the findings stored for the given media. First throws
        /// InvalidOperationException when the finding does not belong to that media, and if several
        /// share the Guid, the first one returned is used.
        /// </summary>
        private IFindingModel CreateFindingModel(Finding.Finding finding, IMediaBaseModel mediaBaseModel)
        {
            return _findingManager.GetFindingsOfMedia(mediaBaseModel)
                .First(fm => fm.Guid == finding.Guid);
        }

        /// <summary>
        /// Converts the finding's logical view type, looked up by name, to an oriented rectangle.
        /// Only FenterixInvalidArgumentException is caught and mapped to OrientedRectangle.Axial;
        /// any other exception propagates to the caller.
        /// </summary>
        private static OrientedRectangle GetOriginalSliceOrientation(IFindingModel findingModel)
        {
            try
            {
                return MFTypes._nameToType[findingModel.ViewFocus.LogicalViewTypeName].ToOrientedRectangle();
            }
            catch (VelnoLin.Tools.Exceptions.FenterixInvalidArgumentException) // this might happen for unknown types (e.g. Multiple Planar Reconstructions) -> ignore
            {
                return OrientedRectangle.Axial;
            }

        }
    }
}

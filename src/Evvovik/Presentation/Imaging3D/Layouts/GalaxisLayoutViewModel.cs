/*
 * Coordinates the frames of a 3D imaging layout: a panorama frame with its inspector, a 3D
 * perspective view, two slice projections held as LSA and TSA, and an axial slice.
 * InitializeSynchronization sets up a PropertySynchronizer so that brightness, contrast, gamma and
 * focus point changes in one frame reach the others. Focus points are converted between box and
 * spline regions of interest through TypeMapper maps defined there, and rectangle and freehand
 * annotations are hooked to focus point changes. Uninitialize removes this wiring again, so the
 * two are called as a pair, with InitializeSynchronization first.
 */
using VelnoLin.Business.MediaManagement.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Extensions;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Domain.Core;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;
using Evvovik.Business.Imaging3D.Contracts;
using Evvovik.Presentation.Imaging3D.Contracts;
using Evvovik.Sidexis.Business.Common.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Evvovik.Presentation.Imaging3D.Layouts
{
	internal partial class GalaxisLayoutViewModel : Imaging3DLayoutViewModel<IGalaxisLayout>, IGalaxisLayoutViewModel
    {
		private readonly ILoggerService _loggerService;
        /// <summary>
        /// Created in InitializeSynchronization and set back to null in Uninitialize; Uninitialize
        /// dereferences it, so it expects InitializeSynchronization to have run first.
        /// </summary>
        private PropertySynchronizer<IMediaFrameModel> _propertySynchronizer;
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
	    /// <summary>
	    /// These three Guids pick out, by exact match, the freehand annotations that
	    /// SynchronizeFreeHandAnnotation keeps on the curve; annotations with any other Guid are
	    /// left alone.
	    /// </summary>
	    private readonly Guid _panoramaAnnotationGuid = Guid.Parse("5399F528-3F63-4217-85B3-1B30E9E74407");
        private readonly Guid _coronalAnnotationGuid = Guid.Parse("F53BCD1A-9D0F-41CE-BBD1-99B5ECD092BC");
        private readonly Guid _axialPanoramaAnnotationGuid = Guid.Parse("2647A60E-F1A2-4956-81A3-B8086A2D11B8");
        private ISplineComputationFactory _splineComputationFactory;
        /// <summary>
        /// Holds the focus point conversions defined in InitializeSynchronization; FocusPointMapper
        /// runs them for each focus point change the synchronizer passes to a frame other than the
        /// panorama.
        /// </summary>
        private readonly TypeMapper _mapper;

        public GalaxisLayoutViewModel(IGalaxisLayout imaging3DLayout, INotifyPropertyChangedListener notifyPropertyChangedListener, ILoggerService loggerService,
            ISplineComputationFactory splineComputationFactory,
            IMediaFrameViewModelVolSliceProjection tsaViewModel, IMediaFrameViewModelVolSliceProjection lsaViewModel,
            IInspectableMediaFrameVolPanoramaViewModel inspectablePanoramaViewModel)
            : base(imaging3DLayout, notifyPropertyChangedListener)
        {
            _splineComputationFactory = splineComputationFactory;
            _notifyPropertyChangedListener = notifyPropertyChangedListener;
            _loggerService = loggerService;
            FullScreenCommand = new FenterixUICommand(_ => { });
            CloseFullScreenCommand = new FenterixUICommand(e => { });
            TsaVolume = tsaViewModel;
            LsaVolume = lsaViewModel;
            InspectablePanoramaVolume = inspectablePanoramaViewModel;
            // The inspector is given the panorama frame's own Zoom and Panning values, so it
            // starts with the same view of the panorama.
            InspectablePanoramaVolume.PanoramaInspector.Zoom = inspectablePanoramaViewModel.Zoom;
            InspectablePanoramaVolume.PanoramaInspector.Panning = inspectablePanoramaViewModel.Panning;

            CurrentFrameMaximizeCommand = new FenterixUICommand(
                () => { },
                () => true);

            ResetMaximizedFrameCommand = new FenterixUICommand(
                () => { },
                () => true);
            _mapper = new TypeMapper();
        }

        public ICommand FullScreenCommand { get; }

        public ICommand CloseFullScreenCommand { get; }

        public IFenterixUICommand CurrentFrameMaximizeCommand { get; private set; }

        public IFenterixUICommand ResetMaximizedFrameCommand { get; private set; }

        public IMediaFrameViewModelVolSliceProjection TsaVolume { get; }

        public IMediaFrameViewModelVolSliceProjection LsaVolume { get; }

        public IInspectableMediaFrameVolPanoramaViewModel InspectablePanoramaVolume { get; }

		protected override IEnumerable<IMediaFrameViewModel> CollectMediaFrames()
		{
			// Lists the five frames of this layout; the panorama inspector model is not among
			// them, although InitializeSynchronization adds it to the synchronizer separately.
			return new List<IMediaFrameViewModel>
			{
				InspectablePanoramaVolume,
				Perspective3DVolume,
				LsaVolume,
				TsaVolume,
				AxialSliceVolume
			};
		}

        /// <summary>
        /// Pairs each frame's model with the slice projections passed after it: LSA and TSA with
        /// each other, the axial slice with both, and the 3D view with TSA. The casts throw
        /// InvalidCastException if a slice model is not an IMediaFrameVolSliceProjection.
        /// </summary>
        private void SynchronizeFocusPointAnnotations()
        {
            SynchronizeRectangleAnnotations(LsaVolume.Model, (IMediaFrameVolSliceProjection)TsaVolume.Model);
            SynchronizeRectangleAnnotations(TsaVolume.Model, (IMediaFrameVolSliceProjection)LsaVolume.Model);
            SynchronizeRectangleAnnotations(AxialSliceVolume.Model, (IMediaFrameVolSliceProjection)TsaVolume.Model, (IMediaFrameVolSliceProjection)LsaVolume.Model);
            SynchronizeRectangleAnnotations(Perspective3DVolume.Model, (IMediaFrameVolSliceProjection)TsaVolume.Model);
        }

        /// <summary>
        /// The coronal outline comes from the LSA focus point in ROI coordinates. The hull comes
        /// from the given half width and the Z of the axial focus point in ROI coordinates, and the
        /// same hull list feeds both the panorama and the axial panorama outline.
        /// </summary>
        private void UpdateAnnotations(IAnchoredAnnotationModel coronalAnnotation, IAnchoredAnnotationModel panoramAnnotation, IAnchoredAnnotationModel axialPanoramaAnnotation, double thickness)
        {
            IEnumerable<Point3D> coronalSline = Model.DefaultSplineComputation.CreateFreehandAnnotationPoints(LsaVolume.FocusPoint.RoiPosition);

            IList<Point3D> sline = Model.DefaultSplineComputation.CreatePointsForSplineHull(thickness, AxialSliceVolume.FocusPoint.RoiPosition.Z);

            UpdateFreeHandAnnotationPoints(coronalAnnotation, coronalSline);
            UpdateFreeHandAnnotationPoints(panoramAnnotation, sline);
            UpdateFreeHandAnnotationPoints(axialPanoramaAnnotation, sline);
        }

        /// <summary>
        /// Keeps the freehand outlines that the layout provider put on the 3D view (the coronal section at the LSA
        /// focus point and the panorama hull) and on the axial slice (the panorama hull) on the curve: they follow
        /// the LSA and axial focus points, with half the thickness of the LSA region as the hull's half width.
        /// </summary>
        private void SynchronizeFreeHandAnnotation()
        {
            // Searches the 3D view and the axial slice together, so each of the three outlines may
            // sit in either frame; FirstOrDefault takes the first match if a Guid appears more
            // than once.
            var annotations = Perspective3DVolume.Model.Annotations.Concat(AxialSliceVolume.Model.Annotations)
                .OfType<FreeHandAnnotationModel>().ToList();
            var coronalAnnotation = annotations.FirstOrDefault(IsCoronalAnnotation);
            var panoramaAnnotation = annotations.FirstOrDefault(IsPanoramaAnnotation);
            var axialPanoramaAnnotation = annotations.FirstOrDefault(IsAxialPanoramaAnnotation);
            // If any outline is missing, no listener is attached, so later focus point changes
            // leave all three untouched.
            if (coronalAnnotation == null || panoramaAnnotation == null || axialPanoramaAnnotation == null)
            {
                return;
            }

            // The thickness is read inside the lambda, so each update uses the LSA panorama
            // region's current thickness; for a thickness of 8 the hull gets a half width of 4.
            Action update = () => UpdateAnnotations(coronalAnnotation, panoramaAnnotation, axialPanoramaAnnotation,
                ((IMediaFrameVolSliceCurvedModel)LsaVolume.Model).EffectivePanoramaRegion.Thickness / 2);
            // Moving either focus point redraws all three outlines, and the direct call after
            // attaching draws them once for the current state. The handlers stay until DetachAll
            // in Uninitialize.
            _notifyPropertyChangedListener.Attach(LsaVolume.Model, m => m.FocusPoint, update);
            _notifyPropertyChangedListener.Attach(AxialSliceVolume.Model, m => m.FocusPoint, update);
            update();
        }

        /// <summary>
        /// Anchors are stored in the space before the 3D view transformation. The inverted matrix
        /// maps each new point back, and the view direction (0, 0, 1) is mapped with it as a
        /// vector, so translation does not affect it. Matrix3D.Invert throws
        /// InvalidOperationException when the transformation cannot be inverted.
        /// </summary>
        private void UpdateFreeHandAnnotationPoints(IAnchoredAnnotationModel annotation, IEnumerable<Point3D> newPoints)
        {
            using (annotation.MediaAnchors.BeginBulkChange())
            {
                Matrix3D matrix = ((IMediaFrameVolProjection)Perspective3DVolume.Model).EffectiveVolumeViewTransformation.ToMatrix();
                matrix.Invert();
                // Clearing first makes the new points replace the old outline instead of being
                // appended to it; newPoints is enumerated here, inside the bulk change.
                annotation.MediaAnchors.Clear();
                annotation.MediaAnchors.AddRange(newPoints
                    .Select(p => new MediaAnchor(matrix.Transform(p),
                                                 matrix.Transform(new Vector3D(0, 0, 1)))));
            }
        }

        /// <summary>
        /// Removes the same properties and six models that InitializeSynchronization added, then
        /// drops the synchronizer and every listener attached through
        /// _notifyPropertyChangedListener, including the freehand outline handlers.
        /// </summary>
        public override void Uninitialize()
        {
            base.Uninitialize();
            _propertySynchronizer.RemoveSyncProperty(m => m.Brightness);
            _propertySynchronizer.RemoveSyncProperty(m => m.Contrast);
            _propertySynchronizer.RemoveSyncProperty(m => m.Gamma);
            _propertySynchronizer.RemoveSyncProperty(m => m.FocusPoint);
            _propertySynchronizer.Remove(InspectablePanoramaVolume.PanoramaInspector.Model);
            _propertySynchronizer.Remove(InspectablePanoramaVolume.Model);
            _propertySynchronizer.Remove(LsaVolume.Model);
            _propertySynchronizer.Remove(TsaVolume.Model);
            _propertySynchronizer.Remove(AxialSliceVolume.Model);
            _propertySynchronizer.Remove(Perspective3DVolume.Model);
            _propertySynchronizer = null;
            _notifyPropertyChangedListener.DetachAll();
        }

        internal void InitializeSynchronization()
        {
            _propertySynchronizer = new PropertySynchronizer<IMediaFrameModel>(_loggerService);
            _propertySynchronizer.AddSyncProperty(m => m.Brightness);
            _propertySynchronizer.AddSyncProperty(m => m.Contrast);
            _propertySynchronizer.AddSyncProperty(m => m.Gamma);
            // Only the focus point gets a mapper, FocusPointMapper, which converts it into the
            // receiving frame's kind of region of interest.
            _propertySynchronizer.AddSyncProperty(m => m.FocusPoint, FocusPointMapper);
            // The panorama inspector model is synchronized as well, although it is not among the
            // frames that CollectMediaFrames returns.
            _propertySynchronizer.Add(InspectablePanoramaVolume.PanoramaInspector.Model);
            _propertySynchronizer.Add(InspectablePanoramaVolume.Model);
            _propertySynchronizer.Add(LsaVolume.Model);
            _propertySynchronizer.Add(TsaVolume.Model);
            _propertySynchronizer.Add(AxialSliceVolume.Model);
            _propertySynchronizer.Add(Perspective3DVolume.Model);
            SynchronizeFocusPointAnnotations();
            SynchronizeFreeHandAnnotation();

            // Box to box: the receiving frame takes the sender's focus point unchanged.
            _mapper.DefineMap<IMediaFrameModelBoxRoiFocusPoint, IMediaFrameModelBoxRoiFocusPoint>()
                   .Action(((src, dest) =>
                   {
                       dest.FocusPoint = src.FocusPoint;
                   }));

            // Box to spline: the sender's world position is converted into the receiver's ROI
            // coordinates. For the panorama inspector, the ROI of the panorama frame's focus point
            // is used instead of the inspector's own.
            _mapper.DefineMap<IMediaFrameModelBoxRoiFocusPoint, IMediaFrameModelSplineRoiFocusPoint>()
                   .Action(((src, dest) =>
                   {
                       RegionOfInterest roi = dest.FocusPoint.Roi;

                       if (dest == this.InspectablePanoramaVolume.PanoramaInspector.Model)
                           roi = this.InspectablePanoramaVolume.FocusPoint.Roi;

                       Point3D positionInRoi = roi.WorldToRoi(src.FocusPoint.Position);
                       dest.FocusPoint = dest.FocusPoint.ChangeRoiPosition(positionInRoi);
                   }));

            // Spline to box: the world position is passed on, except that a point from the
            // panorama model takes its Y from the LSA focus point.
            _mapper.DefineMap<IMediaFrameModelSplineRoiFocusPoint, IMediaFrameModelBoxRoiFocusPoint>()
                   .Action(((src, dest) =>
                   {
                       Point3D position = CreatePosition(src, src.FocusPoint.Position, this.LsaVolume.FocusPoint.Position.Y);
                       dest.FocusPoint = dest.FocusPoint.ChangePosition(position);
                   }));


            // Spline to spline: works like the spline to box map, but in ROI coordinates, with Y
            // taken from the LSA focus point's ROI position.
            _mapper.DefineMap<IMediaFrameModelSplineRoiFocusPoint, IMediaFrameModelSplineRoiFocusPoint>()
                   .Action(((src, dest) =>
                   {
                       Point3D position = CreatePosition(src, src.FocusPoint.RoiPosition, this.LsaVolume.FocusPoint.RoiPosition.Y);
                       dest.FocusPoint = dest.FocusPoint.ChangeRoiPosition(position);
                   }));

            // Puts the axial slice at the current LSA focus position once all the maps are
            // defined.
            AxialSliceVolume.Model.SetPosition(this.LsaVolume.FocusPoint.Position);
        }

        /// <summary>
        /// Only a point from the panorama model gets a new Y. For example, a panorama point (10, 3,
        /// 7) with y 42 becomes (10, 42, 7); a point from any other sender is returned unchanged.
        /// </summary>
        private Point3D CreatePosition(IMediaFrameModel src, Point3D position, double y)
        {
            if (src != InspectablePanoramaVolume.Model)
                return position;

            return new Point3D(position.X, y, position.Z);
        }

        /// <summary>
        /// The panorama model never takes a focus point from another frame and gets its own value
        /// back. For every other receiver, the TypeMapper writes the converted focus point onto
        /// dest and that value is returned; the old values are not used.
        /// </summary>
        private IFenterixFocusPoint FocusPointMapper(IMediaFrameModel src, IMediaFrameModel dest, IFenterixFocusPoint oldSrcValue, IFenterixFocusPoint newSrcValue, IFenterixFocusPoint oldDestValue)
        {
            if (dest != this.InspectablePanoramaVolume.Model)
            {
                return _mapper.Map<IMediaFrameModel, IMediaFrameModel>(src, dest).FocusPoint;
            }

            return dest.FocusPoint;
        }

        private bool IsPanoramaAnnotation(FreeHandAnnotationModel annotation)
        {
            return annotation.Guid == _panoramaAnnotationGuid;
        }

        private bool IsCoronalAnnotation(FreeHandAnnotationModel annotation)
        {
            return annotation.Guid == _coronalAnnotationGuid;
        }

        private bool IsAxialPanoramaAnnotation(FreeHandAnnotationModel annotation)
        {
            return annotation.Guid == _axialPanoramaAnnotationGuid;
        }
    }
}

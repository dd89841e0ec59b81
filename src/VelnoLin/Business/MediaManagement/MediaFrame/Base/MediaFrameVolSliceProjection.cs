using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Tools;
using VelnoLin.Tools.CppCliLib;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.TypeMapping;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.MediaBase.Memory;

namespace VelnoLin.Business.MediaManagement.MediaFrame.Base
{
	public abstract class MediaFrameVolSliceProjection : MediaFrameVolProjection, IMediaFrameVolSliceProjection
	{



		#region PrivateData

		private OrientedRectangle _slice;
		private OrientedRectangle _effectiveSlice;
		private Rotation _rotation;
		private RotationRange _rotationRange;
		private Rect3D _extent;
		private bool _extentInvalidated;


		/// <summary>
		/// The number of images that will be attached to the MediaFrame.
		/// 
		/// E.g.
		/// SliceCnt = 1 --> 1 Image --> eg. a 2D MediaFrame containing a 2D Image
		/// SliceCnt = 3 --> 3 Images --> eg. a 2DT MediaFrame containing a 3 MultiframeImage
		/// </summary>
		private uint _SliceCount;

		#endregion

		#region Constructors
		/// <summary>
		/// default ctor
		/// </summary>
		protected MediaFrameVolSliceProjection(MediaFrameBaseDIArgs diArgs, IFenterixFocusPoint initialFocusPoint)
		: base(diArgs, initialFocusPoint)
		{
			_slice = OrientedRectangle.Coronal;
			_rotation = new Rotation(0, 0, 0);
			_SliceCount = 3;

			// The default range allows -90 to 90 degrees on each axis, starting from no rotation.
			_rotationRange = new RotationRange(RangeWithDefault.Of<double>(-90, 90, 0), RangeWithDefault.Of<double>(-90, 90, 0),
				RangeWithDefault.Of<double>(-90, 90, 0));

			_effectiveSlice = default(OrientedRectangle);
			_extent = Rect3D.Empty;
			_extentInvalidated = true;

			CopyMapper.DefineMap<MediaFrameVolSliceProjection>()
				.Prop(mediaFrame => mediaFrame.Slice)
				.Prop(mediaFrame => mediaFrame.Rotation);
		}

		[MapperInitializationAttribute]
		private static void InitializeMapper()
		{
			DefineMapV1();
		}


		#endregion


		#region Properites

		public virtual uint SliceCount
		{
			get { return _SliceCount; }
			set { _SliceCount = value; }
		}

		/// <summary>
		/// Gets or sets the slice.
		/// Uses for eg.
		/// * Overview
		/// * MPR
		/// </summary>
		/// <remarks>
		/// Origin of slice should be center of slice
		/// </remarks>
		public OrientedRectangle Slice
		{
			get { return _slice; }
			set
			{
				// An unchanged slice returns early, so the property change, camera update and
				// effective-slice recomputation only run on a real change.
				if (value.Equals(_slice))
					return;
				_slice = value;
				_extentInvalidated = true;

				RaisePropertyChanged(nameof(Slice));
				// The camera is updated before the effective slice, so the camera sees the new
				// Slice while EffectiveSlice still holds the previous value.
				UpdateCameraInternal();
				UpdateEffectiveSlice();
			}
		}

		/// <summary>
		/// Effective Slice -> With respect to the rotation
		/// Slice is the initial slice (axis aligned) which can be rotated
		/// </summary>
		/// <remarks>
		/// Origin of slice should be center of slice
		/// </remarks>
		public OrientedRectangle EffectiveSlice
		{
			get { return _effectiveSlice; }
			set
			{
				CompareSetRaiseProperty(ref _effectiveSlice, value, () => EffectiveSlice);
			}
		}

		public override VolumeProjectionType ProjectionType => VolumeProjectionType.Slice;

		public Rotation Rotation
		{
			get { return _rotation; }
			set
			{
				// Each angle is clamped independently to its own range. With the default -90..90,
				// an angle of 120 becomes 90.
				_rotation = new Rotation(RotationRange.URange.ClampValue(value.U), RotationRange.VRange.ClampValue(value.V),
					RotationRange.ZRange.ClampValue(value.Z));
				RaisePropertyChanged(nameof(Rotation));
				UpdateEffectiveSlice();
			}
		}

		public RotationRange RotationRange
		{
			get { return _rotationRange; }
			set
			{
				_rotationRange = value;
				RaisePropertyChanged(nameof(RotationRange));

				// Force mapping with new range settings
				Rotation = Rotation;
			}
		}

		public override double Radius
		{
			// Half of the smaller in-plane side. For the extent above, this is min(100,50)/2 = 25.
			get { return Math.Min(Extent.SizeX, Extent.SizeY) / 2; }
		}

		protected override Rect3D Extent
		{
			get
			{
				// The extent is rebuilt lazily, only when Slice or the media root has changed and
				// a volume is present. The volume size is projected onto the slice axes and
				// centered on the origin. For example, a 100x200x50 volume with U=(1,0,0),
				// V=(0,0,1) gives an extent of 100x50x200 starting at (-50,-25,-100).
				if (_extentInvalidated && Volume != null)
				{
					double w = Volume.Extent.SizeX;
					double h = Volume.Extent.SizeY;
					double l = Volume.Extent.SizeZ;

					var vs = new Vector3D(w, h, l);

					var sliceRect = Slice;
					// Compute extent w.r.t Oriented slice
					double maxXExtent = Math.Abs(Vector3D.DotProduct(sliceRect.U, vs));
					double maxYExtent = Math.Abs(Vector3D.DotProduct(sliceRect.V, vs));
					double maxZExtent = Math.Abs(Vector3D.DotProduct(Vector3D.CrossProduct(sliceRect.U, sliceRect.V), vs));


					_extent = new Rect3D(-maxXExtent / 2, -maxYExtent / 2, -maxZExtent / 2, maxXExtent, maxYExtent, maxZExtent);
					_extentInvalidated = false;
				}
				else if (_extentInvalidated)
				{
					_extent = default(Rect3D);
				}
				return _extent;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Sets the display focus using a ray.
		/// </summary>
		public override void SetDisplayFocus(SimpleRay3D displayFocus)
		{
			// Compute new point for patient focus
			var slice = EffectiveSlice;

			var normal = Vector3D.CrossProduct(slice.U, slice.V);

			Point3D projectionDirection;
			double t;
			// Intersects the display ray with the plane through the current focus that is parallel
			// to the slice. The focus is then moved along the normal by the returned distance, so
			// it lands in the plane of the ray point.
			Intersectiond.RayPlane(displayFocus.Point, normal, FocusPoint.Position, normal, out projectionDirection, out t);

			// Update focus
			FocusPoint = FocusPoint.ChangePosition(FocusPoint.Position - t * normal);

			// Computes a new focus with respect to the camera
			// look and speicific projection type

			var localFocus = PatientToProjection(displayFocus.Point);

			// Panning is the ray point expressed in slice-local X/Y; the depth component is
			// dropped.
			Panning = new Vector(localFocus.X, localFocus.Y);
		}


		public override bool CanAddAnnotation(IAnnotationModel annotationModel)
		{
			// Allow only annotations which are not already drawn in the current projection
			return annotationModel switch
			{
				_ when annotationModel is ILengthMeasurementModel => true,
				_ when annotationModel is IRectangleAnnotationModel => true,
				_ when annotationModel is IAngleMeasurementModel => true,
				_ when annotationModel is IFreeTextAnnotationModel => true,
				_ when annotationModel is IPanoramaCurveAnnotationModel => true,
				_ when annotationModel is IFocusPointAnnotationModel => true,
				_ when annotationModel is IFreeHandAnnotationModel => true,
				_ when annotationModel is IFreeLineDrawingAnnotationModel => true,
				// Allow only one reference measurement
				_ when annotationModel is IReferenceMeasurementModel && !Annotations.Any(model => model is IReferenceMeasurementModel) =>
					true,
				_ when annotationModel is IScaleAnnotationModel && !Annotations.Any(model => model is IScaleAnnotationModel) => true,
				_ when annotationModel is IOrientationIndicator3DAnnotationModel => Annotations.All(model => model != annotationModel),
				_ => false
			};
		}


		protected override void OnMediaRootChanged(IMediaBaseModel old, IMediaBaseModel newValue)
		{
			// The extent depends on the volume, so it must be recomputed whenever the media root
			// changes.
			_extentInvalidated = true;
			base.OnMediaRootChanged(old, newValue);
		}

		protected override void OnFocusPointChanged()
		{
			base.OnFocusPointChanged();
			// The rotation center follows the focus point, so the effective slice is rebuilt
			// before DisplayFocus is announced.
			UpdateEffectiveSlice();

			RaisePropertyChanged(nameof(DisplayFocus));
		}

		protected override SimpleRay3D CalculateDisplayFocus()
		{
			// The ray direction is V×U, the opposite of the U×V normal used in SetDisplayFocus.
			return new SimpleRay3D(ProjectionToPatient(new Point3D(Panning.X, Panning.Y, 0)),
				Vector3D.CrossProduct(EffectiveSlice.V, EffectiveSlice.U));
		}



		protected virtual void UpdateEffectiveSlice()
		{
			// With no focus point or ROI there is no rotation center, so the effective slice is
			// the unrotated Slice and Rotation has no effect.
			if (FocusPoint?.Roi == null)
			{
				EffectiveSlice = Slice;
				return;
			}

			var rotationCenter = FocusPoint.Roi.RoiToWorld(FocusPoint.RoiPosition);

			Matrix3D roiTransform = FocusPoint.Roi.CurrentTransform.GetFinalMatrix();
			Vector3D projectionWidth = roiTransform.Transform(Slice.U);
			Vector3D projectionHeight = roiTransform.Transform(Slice.V);

			// Rotation
			var rotU = new RotateTransform3D(new AxisAngleRotation3D(projectionWidth, Rotation.U), rotationCenter);
			// The slice height is tilted around the width axis by Rotation.U first. The result
			// becomes the axis for the V tilt, so the two angles are applied in a fixed order and
			// swapping them gives a different plane.
			Vector3D projRotU = rotU.Transform(projectionHeight);
			Point3D refPointRotatedU = rotU.Transform(Slice.P);

			var rotV = new RotateTransform3D(new AxisAngleRotation3D(projRotU, Rotation.V), rotationCenter);
			Vector3D projWidthRotV = rotV.Transform(projectionWidth);
			// The height vector is rebuilt as a cross product so it stays perpendicular to the
			// rotated width. Note that the slice set below uses projRotU as V, not this vector.
			Vector3D rotatedProjectionHeight = Vector3D.CrossProduct(projWidthRotV, projRotU);
			Point3D refPointRotatedV = rotV.Transform(refPointRotatedU);

			// Setup new rotated slice, using the center U, V of the original slice
			Point3D refPointCorrected = refPointRotatedV +
				Vector3D.DotProduct(rotatedProjectionHeight, rotationCenter - refPointRotatedV) * rotatedProjectionHeight;

			EffectiveSlice = new OrientedRectangle
			{
				U = projWidthRotV,
				V = projRotU,
				P = refPointCorrected
			};
		}


		protected override void UpdateCamera(double zoom, Vector panning, double resolution, Size viewportSize,
			out Matrix3D viewTransform, out Matrix3D projectionTransform)
		{
			MediaFrameSharedBehavior.GetMatricesFor2DProjectionFrame(resolution, panning, viewportSize, out viewTransform,
				out projectionTransform);
		}

		public Point3D ProjectionToPatient(Point3D projectionCoord)
		{
			OrientedRectangle sliceInWorldSpace = EffectiveSlice;
			Matrix3D localToWorld = sliceInWorldSpace.GetToWorldTransformation();

			return localToWorld.Transform(projectionCoord);
		}

		public Point3D PatientToProjection(Point3D patientCoord)
		{
			OrientedRectangle sliceInWorldSpace = EffectiveSlice;
			Matrix3D localToWorld = sliceInWorldSpace.GetToWorldTransformation();
			// Uses the inverse of the slice-to-world transform, so PatientToProjection undoes
			// ProjectionToPatient for the same EffectiveSlice.
			localToWorld.Invert();

			return localToWorld.Transform(patientCoord);
		}

		/// <summary>
		/// Checks if the given interaction can be handled by the associated media frame.
		/// </summary>
		public override bool CanHandleInteraction(IInteraction interaction)
		{
			return base.CanHandleInteraction(interaction) || interaction is BrightnessContrastAdjustmentInteraction;
		}

		#endregion

		#region MetaDataMapper

		private static void DefineMapV1()
		{
			// Registered under version 1 with a fixed type name, so stored data keyed by that name
			// maps onto this class.
			var classMapBuilder = MetaDataMapper.DefineMap<MediaFrameVolSliceProjection>(1, "VelnoLin.Business.Model.MediaFrame.Base.MediaFrameVolSliceProjection", true);
			
			classMapBuilder.Prop(i => i.Slice)
				.Prop(i => i.Rotation);
		}

		#endregion

		/// <summary>
		/// Calculates mem cost for setting media root
		/// </summary>
		/// <param name="media">Media-Root-Model</param>
		/// <returns>Collection of Mem-Cost</returns>
		/// <remarks>Calculates display media alongside with original media</remarks>
		public override IEnumerable<MemCostToken> CalcSetMediaRootMemCost(IMediaBaseModel media)
		{
			return base.CalcSetMediaRootMemCost(media).Append(
				new DisplayMediaMemCostToken(RetrieveVolumeFromMediaRoot(media), 8388608ul, 0ul));
		}
	}
}

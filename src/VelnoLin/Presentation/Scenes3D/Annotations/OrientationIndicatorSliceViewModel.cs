/*
 * Orientation indicator for a volume slice frame. The constructor that takes the frame computes
 * the transformation once, from the frame's effective slice and the region of interest of its
 * focus point. Nothing in this class recomputes the matrix afterwards. Sizing is left to the base
 * view model.
 */
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.BaseTypes;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
	public class OrientationIndicatorSliceViewModel : OrientationIndicatorBaseViewModel
	{
		private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;

		public OrientationIndicatorSliceViewModel(INotifyPropertyChangedListener notifyPropertyChangedListener)
			: base(notifyPropertyChangedListener)
		{
			_notifyPropertyChangedListener = notifyPropertyChangedListener;
		}

		/// <summary>The indicator of a slice frame, turned as the frame's slice lies in its region of interest.</summary>
		public OrientationIndicatorSliceViewModel(IMediaFrameVolSliceProjection mediaFrame, INotifyPropertyChangedListener notifyPropertyChangedListener)
			: this(notifyPropertyChangedListener)
		{
			TransformationMatrix = GetTransformationMatrix(mediaFrame);
		}

		/// <summary>
		/// The result expresses the slice's rotation relative to the region of interest, then maps
		/// it onto the coronal axes.
		/// </summary>
		private static Matrix3D GetTransformationMatrix(IMediaFrameVolSliceProjection mediaFrame)
		{
			var slice = mediaFrame.EffectiveSlice;
			var envelope = OrientedRectangle.Coronal;
			var coronalVector = envelope.U;
			envelope = OrientedRectangle.Coronal;
			var verticalVector = envelope.V;
			envelope = OrientedRectangle.Coronal;
			// The third axis is normal to the coronal plane, being the cross product of its U and
			// V directions.
			var transversalVector = Vector3D.CrossProduct(coronalVector, envelope.V);

			// The rows are the coronal U, V and normal vectors, so with Matrix3D's row-vector
			// convention (1,0,0) maps to U, (0,1,0) to V and (0,0,1) to the normal.
			var toSoftware = new Matrix3D
			{
				M11 = coronalVector.X,
				M12 = coronalVector.Y,
				M13 = coronalVector.Z,

				M21 = verticalVector.X,
				M22 = verticalVector.Y,
				M23 = verticalVector.Z,

				M31 = transversalVector.X,
				M32 = transversalVector.Y,
				M33 = transversalVector.Z,

				M44 = 1d
			};

			var point = mediaFrame.FocusPoint;
			var transformation = point.Roi.CurrentTransform;
			var roiMatrix = transformation.GetFinalMatrix();
			// Matrix3D.Invert throws InvalidOperationException when the matrix cannot be inverted.
			roiMatrix.Invert();

			var transformationS = slice.GetToWorldTransformation();
			// Append multiplies on the right, so slice-to-world is applied first and the inverted
			// region transform second.
			transformationS.Append(roiMatrix);

			// Clearing the translation before inverting leaves only the linear part, so the
			// indicator turns without being moved.
			transformationS.OffsetX = transformationS.OffsetY = transformationS.OffsetZ = 0d;
			transformationS.Invert();

			// The inverted slice-in-region rotation is applied first, then the coronal basis.
			return transformationS * toSoftware;
		}
	}
}

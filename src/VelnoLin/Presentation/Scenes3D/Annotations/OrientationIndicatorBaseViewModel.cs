/*
 * Base view model for 3D orientation indicator annotations, holding a transformation matrix and a
 * square on-screen size. The size starts at a default edge length. After a model is assigned, the
 * size is recomputed from the model's VisualElementScale, both at once and on each later change of
 * that property reported through the injected listener. Subclasses supply the matrix through its
 * protected setter.
 */
using System.Linq.Expressions;

using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
	public abstract class OrientationIndicatorBaseViewModel : ViewModelBase<IOrientationIndicator3DAnnotationModel>
	{
		/// <summary>
		/// Base edge length, multiplied by the model's scale; for example, a scale of 1.5 gives 90
		/// for both width and height.
		/// </summary>
		private const double OrientationIndicatorDefaultSize = 60d;

		private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
		private double _orientationIndicatorWidth;
		private double _orientationIndicatorHeight;
		private System.Windows.Media.Media3D.Matrix3D _transformationMatrix;

		public OrientationIndicatorBaseViewModel(INotifyPropertyChangedListener notifyPropertyChangedListener)
		{
			_notifyPropertyChangedListener = notifyPropertyChangedListener;
			// Gives the indicator a size before any model is assigned.
			_orientationIndicatorHeight = _orientationIndicatorWidth = OrientationIndicatorDefaultSize;
		}

		public System.Windows.Media.Media3D.Matrix3D TransformationMatrix
		{
			get => _transformationMatrix;
			// Changes go through the base helper, which gets the field by reference and an
			// expression naming the property.
			protected set => CompareSetRaiseProperty(ref _transformationMatrix, value, () => TransformationMatrix);
		}

		public double OrientationIndicatorWidth
		{
			get => _orientationIndicatorWidth;
			protected set => CompareSetRaiseProperty(ref _orientationIndicatorWidth, value, () => OrientationIndicatorWidth);
		}

		public double OrientationIndicatorHeight
		{
			get => _orientationIndicatorHeight;
			protected set => CompareSetRaiseProperty(ref _orientationIndicatorHeight, value, () => OrientationIndicatorHeight);
		}

		protected override void ModelChanged(IOrientationIndicator3DAnnotationModel oldModel, IOrientationIndicator3DAnnotationModel newModel)
		{
			// Detaching the old model first keeps scale changes on a replaced model from resizing
			// this indicator.
			oldModel?.InvokeOnInstanceIfNotNull(i => _notifyPropertyChangedListener.Detach(oldModel));
			newModel?.InvokeOnInstanceIfNotNull(i => _notifyPropertyChangedListener.Attach(newModel, x => x.VisualElementScale,
				ResizeOrientationIndicatorSize));
			// This applies the new model's current scale without waiting for VisualElementScale to
			// change; on a null model the last size is kept.
			if (newModel != null)
			{
				ResizeOrientationIndicatorSize();
			}
		}

		private void ResizeOrientationIndicatorSize()
		{
			// Reads Model, so it runs only once a model is set; width and height always match, for
			// example a scale of 0.5 gives 30.
			OrientationIndicatorWidth = OrientationIndicatorHeight = OrientationIndicatorDefaultSize * Model.VisualElementScale;
		}
	}
}

/*
 * Draws a scale bar whose length and label follow the drawing-to-screen resolution, and hides
 * itself when the annotation model behind its data context is marked hidden. The resolution
 * property's change callback, template application and each measure pass all call UpdateScaleValue
 * with half of a width. UpdateScaleValue picks a round length in millimetres through ChooseSize,
 * sizes the template's border and writes the label. The constructor wires visibility tracking: the
 * data context handler moves the PropertyChanged subscription from the old model to the new one.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Fundamentals.UI.Controls;
using VelnoLin.Resources.Properties;
using VelnoLin.Tools;

namespace VelnoLin.Presentation.Scenes3D.Annotations
{
    /// <summary>
    /// View constrained by <see cref="IScaleAnnotationModel"/>
    /// </summary>
    [TemplatePart(Name = "SizeBorder_PART", Type = typeof(Border))]
    [TemplatePart(Name = "TextBlock_PART", Type = typeof(DropShadowTextBlock))]
    public class ScaleAnnotationView : Control
    {
        /// <summary>
        /// Registered with a change callback, so a new resolution re-lays the bar against the
        /// current ActualWidth.
        /// </summary>
        public static readonly DependencyProperty CanvasResolutionProperty = DependencyPropertyUtil.Register(
            (ScaleAnnotationView e) => e.CanvasResolution,
            new Action<ScaleAnnotationView, double, double>(CanvasResolutionChangedCallback));
        /// <summary>
        /// Becomes true only when the chosen length is 5 or 50, and stays false until the first
        /// successful update.
        /// </summary>
        public static readonly DependencyProperty IsShowingMinorTicksProperty = DependencyProperty.Register("IsShowingMinorTicks", typeof(bool), typeof(ScaleAnnotationView), new PropertyMetadata(false));

        /// <summary>
        /// Template parts stay null until OnApplyTemplate finds them, and UpdateScaleValue does
        /// nothing while the text part is null.
        /// </summary>
        private DropShadowTextBlock _textPresenter;
        private Border _sizeBorder;
        
        static ScaleAnnotationView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ScaleAnnotationView),
                                                     new FrameworkPropertyMetadata(typeof(ScaleAnnotationView)));
        }
        
        public ScaleAnnotationView()
        {
            DataContextChanged += OnDataContextChanged;
        }

        #region Dependency properties

        /// <summary>
        /// Gets or sets <see cref="Canvas"/> resolution (relation between logical (drawing) size and real (screen) size
        /// </summary>
        public double CanvasResolution
        {
            get => (double)GetValue(CanvasResolutionProperty);
            set => SetValue(CanvasResolutionProperty, value);
        }

        public bool IsShowingMinorTicks
        {
            get => (bool)GetValue(IsShowingMinorTicksProperty);
            set => SetValue(IsShowingMinorTicksProperty, value);
        }

        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _textPresenter = GetTemplateChild("TextBlock_PART") as DropShadowTextBlock;
            _sizeBorder = GetTemplateChild("SizeBorder_PART") as Border;

            // Updates right after the parts are found, because any earlier resolution change was
            // skipped while the parts were null.
            UpdateScaleValue(CanvasResolution, ActualWidth / 2);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // Uses the measure constraint rather than ActualWidth. An infinite constraint width
            // makes ChooseSize return 100.
            UpdateScaleValue(CanvasResolution, constraint.Width / 2);
            return base.MeasureOverride(constraint);
        }

        #region Instance

        private static void CanvasResolutionChangedCallback(object scaleAnnotationView, double oldValue, double newValue)
        {
            ((ScaleAnnotationView)scaleAnnotationView).UpdateScaleValue(newValue, ((ScaleAnnotationView)scaleAnnotationView).ActualWidth / 2);
        }

        /// <summary>
        /// Multiplies the available size by the resolution to get a screen size, then returns the
        /// first step whose limit is not exceeded: 1, 5, 10, 50 or 100. For example, a resolution
        /// of 0.5 with 150 available gives 75, so 50 is returned.
        /// </summary>
        private int ChooseSize(double availableSize, double scaleValue)
        {
            var screenSize = scaleValue * availableSize;
            if (screenSize <= 5)
            {
                return 1;
            }
            if (screenSize <= 10)
            {
                return 5;
            }
            if (screenSize <= 50)
            {
                return 10;
            }
            if (screenSize <= 100)
            {
                return 50;
            }
            return 100;
        }

        /// <summary>
        /// Only IsHidden changes are handled, and any other property name is ignored.
        /// </summary>
        private void ModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName == nameof(IAnnotationModel.IsHidden))
            {
                Visibility = ((IScaleAnnotationModel)sender).IsHidden ? Visibility.Hidden : Visibility.Visible;
            }
        }

        /// <summary>
        /// Moves the IsHidden subscription between models. When the new context isn't a
        /// ScaleAnnotationViewModel, the current Visibility is left as it was.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var oldViewModel = dependencyPropertyChangedEventArgs.OldValue as ScaleAnnotationViewModel;

            if (oldViewModel != null)
            {
                (oldViewModel.Model as INotifyPropertyChanged).PropertyChanged -= ModelOnPropertyChanged;
            }

            var newViewModel = dependencyPropertyChangedEventArgs.NewValue as ScaleAnnotationViewModel;

            if (newViewModel == null)
            {
                return;
            }

            Visibility newVisibility;
            if (newViewModel.Model.IsHidden)
            {
                newVisibility = Visibility.Hidden;
            }
            else
            {
                newVisibility = Visibility.Visible;
            }

            // Hidden rather than Collapsed, so the bar keeps its layout space while invisible.
            Visibility = newVisibility;

            (newViewModel.Model as INotifyPropertyChanged).PropertyChanged += ModelOnPropertyChanged;
        }
        
        private void UpdateScaleValue(double newValue, double availableSize)
        {
            // A near-zero resolution leaves the previous bar and label untouched, which also
            // avoids dividing by zero below.
            if (FloatingPointExtensions.AlmostEqual(newValue, 0))
            {
                return;
            }
            if (_textPresenter == null)
            {
                return;
            }
            if (double.IsNaN(newValue) || double.IsInfinity(newValue))
            {
                _textPresenter.Text = "Scale has no value";
                return;
            }
            var newWidth = ChooseSize(availableSize, newValue);

            IsShowingMinorTicks = (newWidth == 5) || (newWidth == 50);

            // Divides the chosen length by the resolution to get the border's width. With the
            // example above, 50 / 0.5 gives 100.
            _sizeBorder.Width = newWidth / newValue;
            
            // Lengths below 10 are labelled in millimetres. Others are divided by ten, so 50 reads
            // as 5 centimetres and 100 as 10.
            if (newWidth < 10)
            {
                _textPresenter.Text = newWidth.ToString("###") + " " + BasicResources.Millimeter; 
            }
            else
            {
                _textPresenter.Text = (newWidth / 10.0).ToString("###") + " " + BasicResources.Centimeter;
            }
        }
        
        #endregion

    }
}

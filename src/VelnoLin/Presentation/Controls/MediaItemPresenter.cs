using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VelnoLin.Tools;

namespace VelnoLin.Presentation.Controls
{
    /// <summary>
    /// Tile that shows a preview and icon plus status flags; the visuals come from the default
    /// style keyed by this type.
    /// </summary>
    public class MediaItemPresenter : Control
    {
        /// <summary>
        /// Gets or sets a value indicating whether the Media is outsourced.
        /// </summary>
        public bool IsOutsourced
        {
            get { return (bool)GetValue(IsOutsourcedProperty); }
            set { SetValue(IsOutsourcedProperty, value); }
        }
        /// <summary>
        /// The Register calls take the property name from the lambda, so renaming a CLR wrapper
        /// also renames its dependency property.
        /// </summary>
        public static readonly DependencyProperty IsLockedProperty = DependencyPropertyUtil.Register<bool, MediaItemPresenter>(e => e.IsLocked);
        public static readonly DependencyProperty IsDeletedProperty = DependencyPropertyUtil.Register<bool, MediaItemPresenter>(e => e.IsDeleted);
        public static readonly DependencyProperty IsHiddenProperty = DependencyPropertyUtil.Register<bool, MediaItemPresenter>(e => e.IsHidden);
        /// <summary>
        /// The wrappers only call GetValue and SetValue, because bindings and styles set the value
        /// without going through them.
        /// </summary>
        public static readonly DependencyProperty IsOutsourcedProperty = DependencyPropertyUtil.Register<bool, MediaItemPresenter>(e => e.IsOutsourced);
        public static readonly DependencyProperty HasDiagnosisProperty = DependencyPropertyUtil.Register<bool, MediaItemPresenter>(e => e.HasDiagnosis);

        /// <summary>
        /// Gets or sets a value indicating whether the Media item is deleted.
        /// </summary>
        public bool IsDeleted
        {
            get { return (bool)GetValue(IsDeletedProperty); }
            set { SetValue(IsDeletedProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Media item is hidden.
        /// </summary>
        public bool IsHidden
        {
            get { return (bool)GetValue(IsHiddenProperty); }
            set { SetValue(IsHiddenProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Media item is outsourced or locked in a study.
        /// </summary>
        public bool IsLocked
        {
            get { return (bool)GetValue(IsLockedProperty); }
            set { SetValue(IsLockedProperty, value); }
        }

        /// <summary>
        /// Both image properties default to null, so templates must allow for a missing preview or
        /// icon.
        /// </summary>
        public static readonly DependencyProperty PreviewImageProperty = DependencyPropertyUtil.Register<ImageSource, MediaItemPresenter>(e => e.PreviewImage);
        public static readonly DependencyProperty IconProperty = DependencyPropertyUtil.Register<ImageSource, MediaItemPresenter>(e => e.Icon);

        /// <summary>
        /// Gets or sets a value indicating whether the Media item has a diagnosis.
        /// </summary>
        public bool HasDiagnosis
        {
            get { return (bool)GetValue(HasDiagnosisProperty); }
            set { SetValue(HasDiagnosisProperty, value); }
        }

        /// <summary>
        /// Gets or sets a image.
        /// </summary>
        public ImageSource PreviewImage
        {
            get { return (ImageSource)GetValue(PreviewImageProperty); }
            set { SetValue(PreviewImageProperty, value); }
        }

        /// <summary>
        /// Gets or sets a image.
        /// </summary>
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Initializes the <see cref="MediaItemPresenter"/> class.
        /// </summary>
        static MediaItemPresenter()
        {
            // Without this override the control would fall back to the Control style and render no
            // template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MediaItemPresenter), new FrameworkPropertyMetadata(typeof(MediaItemPresenter)));
        }
    }
}

/*
 * Shows which axes are mirrored by placing a small two-column grid of icons into one of nine
 * template slots, chosen by AnnotationPosition. OnApplyTemplate looks up the nine presenters and
 * marks the control ready, and any layout update before that is skipped. Each change to Mirroring,
 * VisualScale or AnnotationPosition rebuilds the grid from the DataContext view model. All slots
 * are cleared first, then CreateContent fills the chosen one. The mirroring flags pick which icons
 * are visible, VisualScale sizes the columns, and the view model picks normal or high-contrast
 * images.
 */
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Presentation.Scenes3D.Annotations;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media.Contracts;
using VelnoLin.Tools.IconRendering;
using VelnoLin.Tools.Types;

namespace VelnoLin.Presentation.Scenes3D.Annotations;

/// <summary>
/// The nine names form a 3x3 grid of positions; each is looked up in OnApplyTemplate and matches
/// one Alignment2D case in UpdateInformationLayout.
/// </summary>
[TemplatePart(Name = "PART_TopLeftPart", Type = typeof(ContentControl))]
[TemplatePart(Name = "PART_TopCenterPart", Type = typeof(ContentControl))]
[TemplatePart(Name = "PART_TopRightPart", Type = typeof(ContentControl))]
[TemplatePart(Name = "PART_CenterLeftPart", Type = typeof(ContentControl))]
[TemplatePart(Name = "PART_CenterCenterPart", Type = typeof(ContentControl))]
[TemplatePart(Name = "PART_CenterRightPart", Type = typeof(ContentControl))]
[TemplatePart(Name = "PART_BottomLeftPart", Type = typeof(ContentControl))]
[TemplatePart(Name = "PART_BottomCenterPart", Type = typeof(ContentControl))]
[TemplatePart(Name = "PART_BottomRightPart", Type = typeof(ContentControl))]
public class MirroringAnnotationView : Control
{
    #region Dependency properties

    /// <summary>
    /// With the default of None, both icons are built but hidden, so the grid still reserves its
    /// width.
    /// </summary>
    public static readonly DependencyProperty MirroringProperty = DependencyPropertyUtil.Register<AxisAligned2DMirroring, MirroringAnnotationView>(
            e => e.Mirroring, AxisAligned2DMirroring.None, MirroringChangedCallback);

    /// <summary>
    /// Multiplies half of each icon's pixel width to give the column widths; the default of 1 gives
    /// columns of half the icon width.
    /// </summary>
    public static readonly DependencyProperty VisualScaleProperty = DependencyPropertyUtil.Register<double, MirroringAnnotationView>(
            e => e.VisualScale, 1d, VisualScaleChangedCallback);

    public static readonly DependencyProperty AnnotationPositionProperty = DependencyPropertyUtil.Register<Alignment2D, MirroringAnnotationView>(
        e => e.AnnotationPosition,
        AnnotationPositionChangedCallback);

    #endregion

    #region Fields

    /// <summary>
    /// Stays null until OnApplyTemplate runs, which is why every update waits for _isInitialized.
    /// </summary>
    private ContentPresenter _topLeftContentPresenter;
    private ContentPresenter _topCenterContentPresenter;
    private ContentPresenter _topRightContentPresenter;
    private ContentPresenter _centerLeftContentPresenter;
    private ContentPresenter _centerCenterContentPresenter;
    private ContentPresenter _centerRightContentPresenter;
    private ContentPresenter _bottomLeftContentPresenter;
    private ContentPresenter _bottomCenterContentPresenter;
    private ContentPresenter _bottomRightContentPresenter;

    /// <summary>
    /// Property callbacks can fire before the template exists, for example when values are set in
    /// markup; this flag makes those early calls return instead of touching null presenters.
    /// </summary>
    private bool _isInitialized;

    #endregion

    static MirroringAnnotationView()
    {
        // Points the control at its theme style, which supplies the template holding the nine
        // PART_ slots.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(MirroringAnnotationView),
            new FrameworkPropertyMetadata(typeof(MirroringAnnotationView)));
    }

    #region Cons

    public MirroringAnnotationView()
    {
    }

    #endregion

    #region Properties

    public AxisAligned2DMirroring Mirroring
    {
        get => (AxisAligned2DMirroring)GetValue(MirroringProperty);
        set => SetValue(MirroringProperty, value);
    }

    public double VisualScale
    {
        get => (double)GetValue(VisualScaleProperty);
        set => SetValue(VisualScaleProperty, value);
    }

    public Alignment2D AnnotationPosition
    {
        get => (Alignment2D)GetValue(AnnotationPositionProperty);
        set => SetValue(AnnotationPositionProperty, value);
    }

    #endregion

    #region Public and overridden methods

    /// <summary>
    /// Resolves the slots, then runs one layout pass, because any property changes that arrived
    /// earlier were ignored.
    /// </summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

       _topLeftContentPresenter = GetTemplateChild("PART_TopLeftPart") as ContentPresenter;
       _topCenterContentPresenter = GetTemplateChild("PART_TopCenterPart") as ContentPresenter;
       _topRightContentPresenter = GetTemplateChild("PART_TopRightPart") as ContentPresenter;
       _centerLeftContentPresenter = GetTemplateChild("PART_CenterLeftPart") as ContentPresenter;
       _centerCenterContentPresenter = GetTemplateChild("PART_CenterCenterPart") as ContentPresenter;
       _centerRightContentPresenter = GetTemplateChild("PART_CenterRightPart") as ContentPresenter;
       _bottomLeftContentPresenter = GetTemplateChild("PART_BottomLeftPart") as ContentPresenter;
       _bottomCenterContentPresenter = GetTemplateChild("PART_BottomCenterPart") as ContentPresenter;
       _bottomRightContentPresenter = GetTemplateChild("PART_BottomRightPart") as ContentPresenter;

        _isInitialized = true;

        // A DataContext that is not a MirroringAnnotationViewModel becomes null here, which leaves
        // every slot empty.
        UpdateInformationLayout(DataContext as MirroringAnnotationViewModel, Mirroring, VisualScale);
    }

    #endregion

    #region Non-public methods

    /// <summary>
    /// Passes the new mirroring directly and the other inputs from the view's current state; the
    /// position is read inside UpdateInformationLayout.
    /// </summary>
    private static void MirroringChangedCallback(object mirroringAnnotationView,
                                                 AxisAligned2DMirroring oldValue,
                                                 AxisAligned2DMirroring newValue)
    {
        var view = (MirroringAnnotationView)mirroringAnnotationView;
        view.UpdateInformationLayout(
            view.DataContext as MirroringAnnotationViewModel, newValue,
            view.VisualScale);
    }

    /// <summary>
    /// The new position is not passed on, because UpdateInformationLayout reads AnnotationPosition
    /// itself, and that already holds newValue.
    /// </summary>
    private static void AnnotationPositionChangedCallback(object mirroringAnnotationView, Alignment2D oldValue,
                                                          Alignment2D newValue)
    {
        var view = (MirroringAnnotationView)mirroringAnnotationView;
        view.UpdateInformationLayout(
            view.DataContext as MirroringAnnotationViewModel,
            view.Mirroring,
            view.VisualScale
        );
    }

    /// <summary>
    /// Reads VisualScale from the view, which already holds newValue by the time this runs.
    /// </summary>
    private static void VisualScaleChangedCallback(object mirroringAnnotationView, double oldValue, double newValue)
    {
        var view = (MirroringAnnotationView)mirroringAnnotationView;
        view.UpdateInformationLayout(
            view.DataContext as MirroringAnnotationViewModel,
            view.Mirroring,
            view.VisualScale
        );
    }

    /// <summary>
    /// Returns null for a null view model, so the slot stays empty. Any non-null argument is cast
    /// to MirroringAnnotationViewModel, and the horizontal icon goes in column 0 with the vertical
    /// icon in column 1.
    /// </summary>
    private static object CreateContent(object viewModel, AxisAligned2DMirroring mirroring, double scaling)
    {
        if (viewModel == null) return null;

        var grid = new Grid();
        // Hit testing is off so the annotation never takes mouse input from what lies beneath it.
        grid.IsHitTestVisible = false;

        // Width comes from the normal icon even when high-contrast images are shown; for example,
        // a 32-pixel-wide icon at scale 1.5 gives 32 * 0.5 * 1.5 = 24.
        grid.ColumnDefinitions.Add(new ColumnDefinition
        {
            Width = new GridLength(((MirroringAnnotationViewModel)viewModel).HorizontalIcon.Icon.PixelWidth * 0.5 * scaling)
        });
        grid.ColumnDefinitions.Add(new ColumnDefinition
        {
            Width = new GridLength(((MirroringAnnotationViewModel)viewModel).VerticalIcon.Icon.PixelWidth * 0.5 * scaling)
        });

        // Uniform stretch fits the image into its fixed-width column while keeping its aspect
        // ratio.
        var horizontalIcon = new Viewbox
        {
            Stretch = System.Windows.Media.Stretch.Uniform
        };

        // The flag test means Horizontal combined with Vertical shows both images. Hidden, not
        // Collapsed, keeps the image in layout, so toggling one axis does not change the grid's
        // size.
        var digitalImage = new System.Windows.Controls.Image
        {
            Margin = new Thickness(1),
            Source = ((MirroringAnnotationViewModel)viewModel).UseHighContrastIcons
                ? ((MirroringAnnotationViewModel)viewModel).HorizontalIcon.HighContrastIcon
                : ((MirroringAnnotationViewModel)viewModel).HorizontalIcon.Icon,
            Visibility = (mirroring & AxisAligned2DMirroring.Horizontal) == AxisAligned2DMirroring.Horizontal 
                ? Visibility.Visible 
                : Visibility.Hidden
        };

        horizontalIcon.Child = digitalImage;

        grid.Children.Add(horizontalIcon);
        Grid.SetColumn(horizontalIcon, 0);
        Grid.SetRow(horizontalIcon, 0);

        var verticalIcon = new Viewbox
        {
            Stretch = System.Windows.Media.Stretch.Uniform
        };

        // Mirrors the horizontal case: it tests the Vertical flag and uses the vertical icon pair.
        var analogImage = new System.Windows.Controls.Image
        {
            Margin = new Thickness(1),
            Source = ((MirroringAnnotationViewModel)viewModel).UseHighContrastIcons
                ? ((MirroringAnnotationViewModel)viewModel).VerticalIcon.HighContrastIcon
                : ((MirroringAnnotationViewModel)viewModel).VerticalIcon.Icon,
            Visibility = (mirroring & AxisAligned2DMirroring.Vertical) == AxisAligned2DMirroring.Vertical 
                ? Visibility.Visible 
                : Visibility.Hidden
        };
        verticalIcon.Child = analogImage;

        grid.Children.Add(verticalIcon);
        Grid.SetColumn(verticalIcon, 1);

        Grid.SetRow(verticalIcon, 0);

        return grid;
    }

    /// <summary>
    /// Rebuilds the grid on every call instead of updating it, so each change produces a new grid
    /// built from current values.
    /// </summary>
    private void UpdateInformationLayout(MirroringAnnotationViewModel viewModel,
                                         AxisAligned2DMirroring mirroring, double scaling)
    {
        if (!_isInitialized) return;

        // Position comes from the property, not a parameter. All nine slots are cleared before one
        // is filled, so moving the position leaves no stale grid in the old slot.
        var position = AnnotationPosition;

        // Reset selected position
        _topLeftContentPresenter.Content = null;
        _topCenterContentPresenter.Content = null;
        _topRightContentPresenter.Content = null;
        _centerLeftContentPresenter.Content = null;
        _centerCenterContentPresenter.Content = null;
        _centerRightContentPresenter.Content = null;
        _bottomLeftContentPresenter.Content = null;
        _bottomCenterContentPresenter.Content = null;
        _bottomRightContentPresenter.Content = null;

        switch (position)
        {
            case Alignment2D.TopLeft:
                _topLeftContentPresenter.Content = CreateContent(viewModel, mirroring, scaling);
                break;
            case Alignment2D.TopCenter:
                _topCenterContentPresenter.Content = CreateContent(viewModel, mirroring, scaling);
                break;
            case Alignment2D.TopRight:
                _topRightContentPresenter.Content = CreateContent(viewModel, mirroring, scaling);
                break;
            case Alignment2D.CenterLeft:
                _centerLeftContentPresenter.Content = CreateContent(viewModel, mirroring, scaling);
                break;
            case Alignment2D.CenterCenter:
                _centerCenterContentPresenter.Content = CreateContent(viewModel, mirroring, scaling);
                break;
            case Alignment2D.CenterRight:
                _centerRightContentPresenter.Content = CreateContent(viewModel, mirroring, scaling);
                break;
            // Any value without its own case, including an undefined enum value, lands in the
            // bottom-left slot.
            case Alignment2D.BottomLeft:
            default:
                _bottomLeftContentPresenter.Content = CreateContent(viewModel, mirroring, scaling);
                break;
            case Alignment2D.BottomCenter:
                _bottomCenterContentPresenter.Content = CreateContent(viewModel, mirroring, scaling);
                break;
            case Alignment2D.BottomRight:
                _bottomRightContentPresenter.Content = CreateContent(viewModel, mirroring, scaling);
                break;
        }
    }

    #endregion
}

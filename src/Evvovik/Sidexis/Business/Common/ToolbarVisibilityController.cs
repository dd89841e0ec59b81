/*
 * Shows a toolbar only while the view being checked is of TVisibleView, creating the toolbar's
 * layoutable view on first use. IsVisible records the outcome on the toolbar model.
 * VisibilityChanged resets the toolbar's widgets on hide, or on show publishes
 * RefreshCollectWidgets so subscribed collect policies clear their context monitor and recollect.
 */
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Shell.Widgets.Contracts.Toolbar;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Shell.Layout;
using static VelnoLin.Shell.Widgets.Contracts.Events.CollectWidgetEvents;

namespace Evvovik.Sidexis.Business.Common
{
  /// <summary>
  /// Controls the visibility of hard coded toolbars.
  /// </summary>  
  public class ToolbarVisibilityController<TVisibleView, TToolbarView> 
    : DockableViewVisibiltyControllerBase, IToolbarVisibilityController
    where TVisibleView : class
    where TToolbarView : class, IView<IToolbarViewModel>
  {
    private readonly IToolbarModel _toolbarModel;
    private readonly ContextCategory _contextCategory;
    private LayoutableView _layoutableView;

    /// <summary>
    /// Initialisiert eine neue Instanz der Klasse <see cref="ToolbarVisibilityController{TVisibleView, TToolbarView}"/>.
    /// </summary>
    public ToolbarVisibilityController(ContextCategory contextCategory,
      IToolbarModel toolbarModel,
      IFenterixEventAggregator eventAggregator,
      ILayoutManager layoutManager)
      : base(eventAggregator, layoutManager)
    {
      _contextCategory = contextCategory;
      _toolbarModel = toolbarModel;
    }

    #region IToolbarVisibilityController implementation

    /// <summary>
    /// Retrieves the <see cref="IDockAbleViewCharacteristics"/> of the handled toolbar.
    /// </summary>
    /// <value>
    /// The DockAbleViewCharacteristics.
    /// </value>
    public IDockAbleViewCharacteristics DockAbleViewCharacteristics
    {
      // Yields null when the toolbar view does not implement IDockAbleViewCharacteristics; reading
      // it also triggers creation of the layoutable view.
      get { return LayoutableView.View as IDockAbleViewCharacteristics; }
    }

    #endregion

    /// <summary>
    /// Gets the layoutable view of the handled toolbar.
    /// </summary>    
    protected override LayoutableView LayoutableView
    {
      // Created once and cached, with the toolbar model passed as the view's model and null for
      // the last argument.
      get { return _layoutableView ?? (_layoutableView = LayoutManager.CreateLayoutableView<TToolbarView, IToolbarViewModel, IToolbarModel>(_contextCategory, _toolbarModel, null)); }
    }
    
    protected override bool IsVisible(LayoutableView layoutableView)
    {
      // Checks the view passed in, not the cached toolbar view; a null view counts as hidden. The
      // result is written to the toolbar model on every call, not only on change.
      var isVisible = layoutableView != null && layoutableView.View is TVisibleView;
      _toolbarModel.IsVisible = isVisible;
      return isVisible;
    }

    protected override void VisibilityChanged(bool isVisible)
    {
      if (!isVisible)
      {
        // Every widget of the toolbar is reset when it is hidden.
        _toolbarModel.Widgets.ForEach(i =>
        {
          i.Reset();
        });
      }
      else
      {
        // The null payload is ignored by subscribers such as MediaWorkspaceWidgetCollectPolicy,
        // which clears its context monitor so the shown toolbar gets a full widget list.
        EventAggregator.GetEvent<RefreshCollectWidgets>().Publish(null);
      }
    }

  }
}

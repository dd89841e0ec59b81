/*
 * Dockable view hosting the workspace list, with its data context acting as the view model.
 * Setting ViewModel moves a PropertyChanged subscription from the old data context to the new one,
 * and a Title change is passed on as a ViewTitle notification. When new items are added to the
 * Workspaces list, the view asks its owning dock host to highlight it. The injected configuration
 * is handed to the DockAbleView base through the overridden property.
 */
using System.Collections.Specialized;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Shell.Layout;
using Evvovik.Presentation.MediaWorkspaceNavigation.Contracts;
using System;
using System.ComponentModel;
using VelnoLin.Shell.Docking;

namespace Evvovik.Presentation.MediaWorkspaceNavigation
{
  /// <summary>
  /// Interaction logic for MediaWorkspaceNavigationView.xaml
  /// </summary>
  public partial class MediaWorkspaceNavigationView : DockAbleView, IMediaWorkspaceNavigationView
  {
    #region Fields

    private readonly IFenterixCategorizedConfiguration _categorizedConfiguration;

    #endregion Fields

    public MediaWorkspaceNavigationView(IFenterixCategorizedConfiguration categorizedConfiguration)
    {
      _categorizedConfiguration = categorizedConfiguration;
      // The configuration field is assigned before InitializeComponent, so it is already available
      // while the XAML loads.
      InitializeComponent();

      // Listens to the item container generator so that item additions can trigger the dock
      // highlight in HandleItemsChanged.
      Workspaces.ItemContainerGenerator.ItemsChanged += HandleItemsChanged;
    }

    #region Contracts

    #region Implementation of IView<IMediaWorkspaceNavigationViewModel>

    public IMediaWorkspaceNavigationViewModel ViewModel
    {
      get { return (IMediaWorkspaceNavigationViewModel) DataContext; }
      set
      {
        // The old view model is unhooked before the swap so that it stops calling
        // OnViewModelPropertyChanged on this view.
        var currentDataContext = DataContext as INotifyPropertyChanged;
        if(currentDataContext != null)
        {
          currentDataContext.PropertyChanged -= OnViewModelPropertyChanged;
        }
        DataContext = value;

        var newDataContext = DataContext as INotifyPropertyChanged;
        if(newDataContext != null)
        {
          newDataContext.PropertyChanged += OnViewModelPropertyChanged;
        }
      }
    }

    public override bool RemainVisibleInFullscreenMode
    {
      get { return true; }
    }

    public override string ViewTitle
    {
      // Goes through ViewModel, so this needs a DataContext with a non-null view model to be set
      // first.
      get { return ViewModel.Title; }
    }

    public override Uri PreviewUri
    {
      get { return null; }
    }

    #endregion Implementation of IView<IMediaWorkspaceNavigationViewModel>

    #endregion Contracts

    #region Overrides of DockAbleView

    protected override IFenterixCategorizedConfiguration CategorizedConfiguration
    {
      get { return _categorizedConfiguration; }
    }

    #endregion Overrides of DockAbleView

    #region EventHandling

    private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // Matched by the literal property name; any other property change from the view model is
      // ignored.
      if(e.PropertyName == "Title")
      {
        NotifyPropertyChanged("ViewTitle");
      }
    }

    private void HandleItemsChanged(object sender, ItemsChangedEventArgs e)
    {
      if(e.Action == NotifyCollectionChangedAction.Add)
      {
        // Returns null when the view has no owning host, and in that case no highlight is
        // requested.
        var dockHost = DockHost.GetViewOwner(this);
        if(dockHost != null)
        {
          dockHost.HighlightDock(this);
        }
      }
    }
    #endregion
  }
}

/*
 * Recollects the widgets for media toolbars whenever the current media workspace, session, frame
 * or frame selection changes, or a refresh is requested, and hands them to
 * UpdateWidgetRequiredCallback. Every subscribed event leads to RecollectAllWidgets. That method
 * fills in missing models from the session manager and stops unless the workspace is of the
 * derived class's responsible type. It then queries the widget catalog for each context.
 * UpdateRequired compares each widget's context hash with the value stored for its type, so the
 * callback fires only on a context change or when a MediaFrameInfoWidget is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static VelnoLin.Business.MediaManagement.Contracts.Events.MediaDisplayEvents;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Widgets.Contracts;
using static VelnoLin.Shell.Widgets.Contracts.Events.CollectWidgetEvents;
using VelnoLin.Shell.Widgets.Widget;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.EventArguments;
using VelnoLin.Tools.Extensions;


namespace Evvovik.Sidexis.Business.Common
{
  /// <summary>
  ///   Abstract base class for collect policies for media related toolbars.
  /// </summary>
  public abstract class MediaWorkspaceWidgetCollectPolicy<TResponsibleWorkspace> : IWidgetCollectPolicy
    where TResponsibleWorkspace : class, IMediaWorkspaceModel
  {
    #region Fields and Properties

    private readonly IFenterixEventAggregator _eventAggregator;
    private readonly IMediaSessionManager _mediaSessionManager;
    /// <summary>
    /// Maps each widget's runtime type to the last nonzero context hash seen; a missing entry reads
    /// as 0 and therefore always counts as a change.
    /// </summary>
    private readonly IDictionary<Type, int> _widgetContextChangeMonitor; // This dictionary is required to monitor context changes of widgets inorder to prevent UI flickering
    private readonly IWidgetCatalog _widgetCatalog;
    private readonly IEnumerable<IRegistrationCategory> _supportedToolbars;

    /// <summary>
    /// Gets or sets the <see cref="UpdateWidgetRequiredCallback"/>.
    /// </summary>
    public Action<IEnumerable<IWidgetModel>, bool> UpdateWidgetRequiredCallback { get; set; }

    #endregion

    #region Construction

    /// <summary>
    /// Initialisiert eine neue Instanz der Klasse <see cref="MediaWorkspaceWidgetCollectPolicy&lt;TResponsibleWorkspace&gt;"/>.
    /// </summary>
    protected MediaWorkspaceWidgetCollectPolicy(IEnumerable<IRegistrationCategory> supportedToolbars, 
                                                IFenterixEventAggregator eventAggregator, 
                                                IWidgetCatalog widgetCatalog,
                                                IMediaSessionManager mediaSessionManager)
    {
      _supportedToolbars = supportedToolbars;
      _mediaSessionManager = mediaSessionManager;
      _eventAggregator = eventAggregator;
      _widgetCatalog = widgetCatalog;
      _widgetContextChangeMonitor = new Dictionary<Type, int>();

      // Each handler passes whichever model its event carries and null for the other, leaving
      // RecollectAllWidgets to fill the gap from the current session.
      _eventAggregator.GetEvent<CurrentMediaWorkspaceChangedEvent>().Subscribe(it => RecollectAllWidgets(it.NewValue, null), FenterixThreadOption.UIThread);
      _eventAggregator.GetEvent<CurrentMediaSessionChangedEvent>()
                      .Subscribe(
                        it => RecollectAllWidgets(it.NewValue.GetValueOrDefault(i => i.CurrentMediaWorkspace), null),
                        FenterixThreadOption.UIThread);
      _eventAggregator.GetEvent<CurrentMediaFrameChangedEvent>().Subscribe(it => RecollectAllWidgets(null, it.NewValue), FenterixThreadOption.UIThread);
      _eventAggregator.GetEvent<SelectedMediaFramesChangedEvent>().Subscribe(it => RecollectAllWidgets(it.Value, null), FenterixThreadOption.UIThread);
      // The refresh payload is ignored; forcing the monitor clear makes every collected widget
      // look changed, so the callback fires for any non-empty collection in a responsible
      // workspace.
      _eventAggregator.GetEvent<RefreshCollectWidgets>().Subscribe(nothing => RecollectAllWidgets(null, null, true), FenterixThreadOption.UIThread);
    }

    #endregion

    #region Methods      

    private void RecollectAllWidgets(IMediaWorkspaceModel mediaWorkspaceModel, IMediaFrameModel mediaFrameModel, bool forceClearMonitor = false)
    {
      var mediaSessionModel = _mediaSessionManager.GetValueOrDefault(i => i.CurrentMediaSession);
      mediaFrameModel = mediaFrameModel ?? _mediaSessionManager.GetValueOrDefault(i => i.CurrentMediaSession).GetValueOrDefault(i => i.CurrentMediaWorkspace).GetValueOrDefault(i => i.CurrentMediaFrame);
      mediaWorkspaceModel = mediaWorkspaceModel ?? mediaSessionModel.GetValueOrDefault(i => i.CurrentMediaWorkspace);
      // Clearing happens before the workspace type check, so a forced refresh empties the monitor
      // even when this policy then returns without collecting.
      ClearWidgetContextMonitorIfRequired(forceClearMonitor);

      if (!(mediaWorkspaceModel is TResponsibleWorkspace))
        return;

      var allPossibleWidgets = new List<IWidgetModel>();
      allPossibleWidgets.AddRange(GetWidgets(mediaSessionModel));
      allPossibleWidgets.AddRange(GetWidgets(mediaFrameModel));
      // Workspace widgets are kept only if one of their acceptable context types matches the
      // workspace instance, including base types of it.
      allPossibleWidgets.AddRange(GetWidgets(mediaWorkspaceModel).Where(i => i.AcceptableContextTypes.Any(t => t.IsInstanceOfType(mediaWorkspaceModel))));
      // The interaction toggles work on the workspace as the host of its frames' interaction.
      allPossibleWidgets.AddRange(GetWidgets(mediaWorkspaceModel as IInteractionHost));
      
      UpdateWidgetsIfRequired(allPossibleWidgets);
    }

    private IEnumerable<IWidgetModel> GetWidgets<TContext>(TContext context)
    {
      // Asks the catalog for widgets bound to this context whose registration categories include
      // at least one supported toolbar, and materializes them as a list.
      return _widgetCatalog.Get(context, categories => categories.Any(_supportedToolbars.Contains)).ToList<IWidgetModel<TContext>>();
    }
    
    private void UpdateWidgetsIfRequired(List<IWidgetModel> allPossibleWidgets)
    {
      if (UpdateRequired(allPossibleWidgets))
      {
        UpdateWidgetRequiredCallback.InvokeIfNotNull(allPossibleWidgets, true);
      }
    }

    private void ClearWidgetContextMonitorIfRequired(bool forceClearMonitor)
    {
      if (forceClearMonitor)
      {
        _widgetContextChangeMonitor.Clear();
      }
    }

    private bool UpdateRequired(IEnumerable<IWidgetModel> availableWidgets)
    {
      var updateRequired = false;

      // The loop does not stop at the first change, so every widget's hash is recorded in one
      // pass; only a MediaFrameInfoWidget ends it early, leaving later widgets unrecorded.
      foreach (var widget in availableWidgets)
      {
        var type = widget.GetType();        
        if (type == typeof (MediaFrameInfoWidget))
        {
          //platform size changed -> needs always to be updated because there could be a 1000 changes of frames....
          return true;
        }

        //update on context changed
        var hashCode = GetContextHashCode(widget);
        int value;
        _widgetContextChangeMonitor.TryGetValue(type, out value);
        // Example: stored 42 and new hash 42 means no change; new hash 57 overwrites with 57 and
        // requests an update. A hash of 0 is never stored, so such a widget requests an update on
        // every recollect; widgets of one type share a single entry.
        if (value == 0 || hashCode != value)
        {
          if (hashCode != 0)
          {
            _widgetContextChangeMonitor[type] = hashCode;
          }
          updateRequired = true;
        }
      }
      return updateRequired;
    }

    private int GetContextHashCode(IWidgetModel widget)
    {
      // Reads the Context property by reflection on the widget's runtime type, with the name taken
      // from IWidgetModel<object>.Context, and uses 0 as the default hash when no context value is
      // returned.
      return widget.GetType().GetProperty(PropertyExtensions.GetPropertyName<IWidgetModel<object>, object>(i => i.Context)).GetValue(widget, null).GetValueOrDefault(i => i.GetHashCode(), 0);
    }

    #endregion    
  }
}

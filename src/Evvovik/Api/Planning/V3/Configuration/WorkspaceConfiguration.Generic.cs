/*
 * Typed front end to the base WorkspaceConfiguration: a registrant supplies callbacks written
 * against its own view type. The constructor checks the required arguments and then stores
 * everything on base properties. Each callback that takes a view is wrapped in a lambda that casts
 * the untyped view back to TWorkspaceView. Optional callbacks left null are replaced by no-op or
 * default lambdas, so the six optional callback properties are never null after construction. The
 * cast runs only when a wrapper is called, so a view of another type fails at that call with
 * InvalidCastException.
 */
using System;
using System.Collections.Generic;
using System.Windows;

using VelnoLin.Infrastructure.Core.Assertions;

using Evvovik.Api.Planning.V3.MediaModelTypes;
using Evvovik.Api.Planning.V3.Runtime.AggregationContexts;
using Evvovik.Api.Planning.V3.Runtime.Media;
using Evvovik.Api.Planning.V3.Runtime.QueryService;

namespace Evvovik.Api.Planning.V3.Configuration {
  public sealed class WorkspaceConfiguration<TWorkspaceView> : WorkspaceConfiguration where TWorkspaceView : UIElement {
    public WorkspaceConfiguration(string logicalTypeName,
                                  string title,
                                  string workspaceIconResourceKey,
                                  Func<IWorkspaceContext, TWorkspaceView> viewFactory,
                                  Func<IQueryService, IEnumerable<MediaInfo>, bool> canAddMedia,
                                  Action<IMediaFactory, TWorkspaceView, IEnumerable<MediaInfo>> addMedia,
                                  Func<IQueryService, IEnumerable<MediaInfo>, int> getOpenInOrder,
                                  Func<IQueryService, IEnumerable<MediaInfo>, MemCostInfo> calcMemCost,
                                  Action<IWorkspaceContext, TWorkspaceView> workspaceActivated = null,
                                  Action<IWorkspaceContext, TWorkspaceView> workspaceDeactivated = null,
                                  Action<IWorkspaceContext, TWorkspaceView> workspaceClosed = null,
                                  Func<IWorkspaceContext, TWorkspaceView, WorkspaceCloseResult> canCloseWorkspace = null,
                                  Action<IWorkspaceContext, TWorkspaceView, DeprivedLock> locksDeprivedCallback = null,
                                  Func<IWorkspaceContext, TWorkspaceView, HelpInfo> showContextHelp = null,
                                  SessionPersistenceConfiguration<TWorkspaceView> sessionPersistenceConfiguration = null,
                                  ToolboxConfiguration<TWorkspaceView> toolboxConfiguration = null) {
      // All required arguments are asserted before any property is assigned; the six lifecycle
      // callbacks and the two sub-configurations are optional.
      Assertion.NotNullOrWhiteSpace(logicalTypeName, () => logicalTypeName);
      Assertion.NotNullOrWhiteSpace(title, () => title);
      Assertion.NotNullOrWhiteSpace(workspaceIconResourceKey, () => workspaceIconResourceKey);
      Assertion.NotNull(viewFactory, () => viewFactory);
      Assertion.NotNull(canAddMedia, () => canAddMedia);
      Assertion.NotNull(addMedia, () => addMedia);
      Assertion.NotNull(getOpenInOrder, () => getOpenInOrder);
      Assertion.NotNull(calcMemCost, () => calcMemCost);

      LogicalTypeName = logicalTypeName;
      // The category is not a parameter, so every workspace built through this class gets this
      // same value.
      LogicalCategoryName = "PlanAndTreat";
      Title = title;
      WorkspaceIconResourceKey = workspaceIconResourceKey;
      ViewFactory = viewFactory;
      CanAddMedia = canAddMedia;
      // AddMedia is wrapped even though it is required, because the stored delegate receives the
      // view untyped; the cast happens on each call.
      AddMedia = (volumeFactory, view, media) => addMedia(volumeFactory, (TWorkspaceView)view, media);
      GetOpenInOrder = getOpenInOrder;
      CalcMemCost = calcMemCost;

      // Each optional callback follows the same pattern: null becomes a no-op, and otherwise a
      // casting wrapper is built around the caller's delegate.
      if (workspaceClosed == null) {
        WorkspaceClosed = (context, view) => { };
      } else {
        WorkspaceClosed = (context, view) => workspaceClosed(context, (TWorkspaceView)view);
      }
      if (workspaceActivated == null) {
        WorkspaceActivated = (context, view) => { };
      } else {
        WorkspaceActivated = (context, view) => workspaceActivated(context, (TWorkspaceView)view);
      }
      if (workspaceDeactivated == null) {
        WorkspaceDeactivated = (context, view) => { };
      } else {
        WorkspaceDeactivated = (context, view) => workspaceDeactivated(context, (TWorkspaceView)view);
      }
      // Without a callback, the workspace reports that it can close.
      if (canCloseWorkspace == null) {
        CanCloseWorkspace = (context, view) => WorkspaceCloseResult.CanClose();
      } else {
        CanCloseWorkspace = (context, view) => canCloseWorkspace(context, (TWorkspaceView)view);
      }
      // Without a callback, a help request yields HelpInfo.DontShowHelp().
      if (showContextHelp == null) {
        ShowContextHelp = (context, view) => HelpInfo.DontShowHelp();
      } else {
        ShowContextHelp = (context, view) => showContextHelp(context, (TWorkspaceView)view);
      }
      // The deprived-lock argument passes through unchanged; only the view is cast.
      if (locksDeprivedCallback == null) {
        LocksDeprivedCallback = (context, view, deprivedLocks) => { };
      } else {
        LocksDeprivedCallback = (context, view, deprivedLocks) => locksDeprivedCallback(context, (TWorkspaceView)view, deprivedLocks);
      }

      // Unlike the callbacks above, these two are stored as given and may stay null.
      SessionPersistenceConfiguration = sessionPersistenceConfiguration;
      ToolboxConfiguration = toolboxConfiguration;
    }
  }
}

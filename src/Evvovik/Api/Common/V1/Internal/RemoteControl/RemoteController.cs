using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Api.Common.V1.RemoteControl;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;

namespace Evvovik.Api.Common.V1.Internal.RemoteControl
{
    /// <summary>
    /// Remote-controls the image workspace; every command is queued on the UI dispatcher and
    /// silently does nothing outside patient-data phase or without a current session.
    /// </summary>
    internal class RemoteController : IRemoteController
    {
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly IMediaSessionManager _mediaSessionManager;
        private readonly IFilterLocator _filterLocator;
        private readonly IEnumerable<ILayoutableFrameAdapter> _layoutableFrameAdapters;
        private readonly ILogger _logger;
        private readonly IMainWorkflowPhaseModel _mainWorkflowPhaseModel;

        public RemoteController(IUIDispatcherContext dispatcherContext,
            IMediaSessionManager mediaSessionManager,
            IFilterLocator filterLocator,
            ILoggerService loggerService,
            IMainWorkflowPhaseModel mainWorkflowPhaseModel,
            IEnumerable<ILayoutableFrameAdapter> layoutableFrameAdapters)
        {
            _mainWorkflowPhaseModel = mainWorkflowPhaseModel;
            _dispatcherContext = dispatcherContext;
            _mediaSessionManager = mediaSessionManager;
            _filterLocator = filterLocator;
            _layoutableFrameAdapters = layoutableFrameAdapters;
            _logger = loggerService.GetLogger(GetType());
        }

        /// <summary>
        /// Maximizes the current frame when nothing is maximized, otherwise restores, so repeated
        /// calls toggle.
        /// </summary>
        public void ToggleMaximizeCurrentFrame()
        {
            Do(delegate
                {
                    IMediaWorkspaceModel currentMediaWorkspace;
                    if (TryGetCurrentWorkspace(out currentMediaWorkspace))
                    {
                        var maximizableFrameHost = currentMediaWorkspace as IMaximizableFrameHost;
                        if (maximizableFrameHost != null)
                        {
                            if (maximizableFrameHost.MaximizedFrame == null)
                            {
                                maximizableFrameHost.MaximizeFrame(currentMediaWorkspace.CurrentMediaFrame);
                            }
                            else
                            {
                                maximizableFrameHost.DemaximizeFrame();
                            }
                        }
                    }
                });
        }

        public void CycleFrame()
        {
            Do(delegate
               {
                   IMediaWorkspaceModel currentMediaWorkspace;
                   if (!TryGetCurrentWorkspace(out currentMediaWorkspace))
                   {
                       return;
                   }

                   var frames = currentMediaWorkspace.MediaFrames.ToList();
                   if (!frames.Any())
                   {
                       return;
                   }

                   // A current frame not in the list gives IndexOf -1, so the cycle starts at the
                   // first frame; past the last it wraps to index 0.
                   var idx = frames.IndexOf(currentMediaWorkspace.CurrentMediaFrame) + 1;
                   if (idx >= frames.Count)
                   {
                       idx = 0;
                   }
                   var nextFrame = frames[idx];
                   currentMediaWorkspace.CurrentMediaFrame = nextFrame;
               });
        }

        public void CloseCurrentFrame()
        {
            Do(
                delegate
                    {
                        IMediaWorkspaceModel currentMediaWorkspace;
                        if (!TryGetCurrentWorkspace(out currentMediaWorkspace))
                        {
                            return;
                        }

                        if (currentMediaWorkspace.CurrentMediaFrame != null)
                        {
                            // Removal takes a collection, so the single current frame is wrapped
                            // in an array.
                            currentMediaWorkspace.Remove(new[] { currentMediaWorkspace.CurrentMediaFrame });
                        }
                    });
        }

        public void CloseAllFrames()
        {
            Do(
                delegate
                    {
                        IMediaWorkspaceModel currentMediaWorkspace;
                        if (TryGetCurrentWorkspace(out currentMediaWorkspace))
                        {
                            // Copied to a list first so removal does not enumerate the collection
                            // it modifies.
                            currentMediaWorkspace.Remove(currentMediaWorkspace.MediaFrames.ToList());
                        }
                    });
        }

        public void ArrangeFramesSideBySide()
        {
            ArrangeFrames((workspace, adapter) => adapter.TryArrangeFramesSideBySide(workspace));
        }

        public void ArrangeFramesByToothState()
        {
            ArrangeFrames((workspace, adapter) => adapter.TryArrangeFramesByToothState(workspace));
        }

        public void ArrangeFramesOverlapped()
        {
            ArrangeFrames((workspace, adapter) => adapter.TryArrangeFramesOverlapped(workspace));
        }

        private void ArrangeFrames(Action<IMediaWorkspaceBase, ILayoutableFrameAdapter> arrangeMethod)
        {
            Do(delegate
               {
                   IMediaWorkspaceModel currentMediaWorkspace;
                   if (!TryGetCurrentWorkspace(out currentMediaWorkspace))
                   {
                       return;
                   }

                   // Only the first adapter that accepts the workspace arranges it; if none does,
                   // nothing happens.
                   _layoutableFrameAdapters.FirstOrDefault(it => it.IsLayoutableFrameHost(currentMediaWorkspace)).InvokeOnInstanceIfNotNull(i => arrangeMethod.Invoke(currentMediaWorkspace, i));
               });
        }

        public void ZoomIn()
        {
            DoZoom(1.0);
        }

        public void ZoomOut()
        {
            DoZoom(-1.0);
        }

        /// <summary>
        /// deltaZoom is +1 for zoom in and -1 for zoom out, doubled before use.
        /// </summary>
        private void DoZoom(double deltaZoom)
        {
            Do(delegate
               {
                   IMediaWorkspaceModel currentMediaWorkspace;
                   if (!TryGetCurrentWorkspace(out currentMediaWorkspace))
                   {
                       return;
                   }

                   if (currentMediaWorkspace.CurrentMediaFrame == null)
                   {
                       return;
                   }

                   var zoomableFrameHost = currentMediaWorkspace as IZoomableFrameHost;
                   if (zoomableFrameHost == null)
                   {
                       return;
                   }

                   double newZoom = 0.0;

                   // Example: zoom out at Zoom 1.0 gives delta -2 and 1.0 - 1.0 * 0.975^-2 ≈
                   // -0.052; zoom in gives 1.0 - 0.975^2 ≈ 0.049.
                   deltaZoom = 2.0 * deltaZoom;

                   var activeFrame = currentMediaWorkspace.CurrentMediaFrame;
                   if (deltaZoom < 0.0)
                   {
                       // zoom out
                       newZoom = activeFrame.Zoom - (activeFrame.Zoom * Math.Pow(0.975, deltaZoom));
                   }
                   else if (deltaZoom > 0.0)
                   {
                       // zoom in
                       newZoom = activeFrame.Zoom - (activeFrame.Zoom * Math.Pow(1 / 0.975, -deltaZoom));
                   }

                   // The computed value is passed to the host as the new zoom argument; a delta of
                   // zero would pass 0.0.
                   zoomableFrameHost.ZoomCurrentMediaFrame(newZoom);
               });
        }

        public void RotateLeft()
        {
            DoRotate(-90);
        }

        public void RotateRight()
        {
            DoRotate(90);
        }
        
        public void RotateHalfCircle()
        {
            DoRotate(180);
        }

        /// <summary>
        /// Angles are in degrees, negative for left; frames that refuse the angle are left
        /// unchanged.
        /// </summary>
        private void DoRotate(int angle)
        {
            Do(delegate
               {
                   IMediaWorkspaceModel currentMediaWorkspace;
                   if (!TryGetCurrentWorkspace(out currentMediaWorkspace))
                   {
                       return;
                   }

                   if (currentMediaWorkspace.CurrentMediaFrame == null)
                   {
                       return;
                   }

                   var rotatable = currentMediaWorkspace.CurrentMediaFrame as VelnoLin.Business.MediaManagement.Contracts.MediaAspects.IRotatable;
                   if (rotatable == null)
                   {
                       return;
                   }

                   if (rotatable.CanRotateByAngle(angle))
                   {
                       rotatable.RotateByAngle(angle);
                   }
               });
        }

        /// <summary>
        /// Contrast optimization and sharpen use parameter objects, while relief and blur are
        /// looked up by filter name through FilterHandle.
        /// </summary>
        public void AddContrastOptimizationFilter()
        {
            DoAddFilter(new ClaHeFilterParameters());
        }

        public void AddReliefFilter()
        {
            DoAddFilter(new FilterHandle("ReliefFilter"));
        }

        public void AddBlurFilter()
        {
            DoAddFilter(new FilterHandle("LowPassFilter"));
        }

        public void AddSharpenFilter()
        {
            DoAddFilter(new UnsharpFilterParameters());
        }
        private void DoAddFilter(IFilterHandle filterHandle)
        {
            Do(delegate
               {
                   IMediaWorkspaceModel currentMediaWorkspace;
                   if (!TryGetCurrentWorkspace(out currentMediaWorkspace))
                   {
                       return;
                   }

                   if (currentMediaWorkspace.CurrentMediaFrame == null)
                   {
                       return;
                   }

                   // Filters the locator cannot provide, or the frame rejects, are ignored without
                   // error.
                   var filter = _filterLocator.TryGetViewFilterInstance(filterHandle);
                   if (filter == null)
                   {
                       return;
                   }

                   if (!currentMediaWorkspace.CurrentMediaFrame.CanAdd(filter.AsEnumerable<IFenterixViewFilter>()))
                   {
                       return;
                   }
                   currentMediaWorkspace.CurrentMediaFrame.Add(filter.AsEnumerable<IFenterixViewFilter>());
               });
        }

        public void RemoveLastFilter()
        {
            Do(delegate 
               {
                   IMediaWorkspaceModel currentMediaWorkspace;
                   if (!TryGetCurrentWorkspace(out currentMediaWorkspace))
                   {
                       return;
                   }

                   if (currentMediaWorkspace.CurrentMediaFrame == null)
                   {
                       return;
                   }

                   if (!currentMediaWorkspace.CurrentMediaFrame.Filters.Any)
                   {
                       return;
                   }

                   // Removes only the most recently added filter of the chain.
                   currentMediaWorkspace.CurrentMediaFrame.Remove(currentMediaWorkspace.CurrentMediaFrame.Filters.Last().Filter.AsEnumerable<IFenterixViewFilter>());
               });
        }

        public void ResetFilter()
        {
            Do(delegate
               {
                   IMediaWorkspaceModel currentMediaWorkspace;
                   if (!TryGetCurrentWorkspace(out currentMediaWorkspace))
                   {
                       return;
                   }

                   if (currentMediaWorkspace.CurrentMediaFrame == null)
                   {
                       return;
                   }

                   if (!currentMediaWorkspace.CurrentMediaFrame.FilterChainDiffersFromDefault)
                   {
                       return;
                   }

                   currentMediaWorkspace.CurrentMediaFrame.SetFilterChainToDefault();
               });
        }

        /// <summary>
        /// Returns true with a possibly null workspace when a session exists; callers that
        /// dereference the workspace depend on the session always having one.
        /// </summary>
        private bool TryGetCurrentWorkspace(out IMediaWorkspaceModel currentMediaWorkspace)
        {
            currentMediaWorkspace = null;
            // Remote commands act only in the examination workflow phase, where the media are shown.
            if (_mainWorkflowPhaseModel.ActiveMainWorkflowPhase == null
                || _mainWorkflowPhaseModel.ActiveMainWorkflowPhase != MainWorkflowPhases.EXAMINATION_PHASE)
                return false;
            if (_mediaSessionManager.CurrentMediaSession == null)
            {
                return false;
            }
            currentMediaWorkspace = _mediaSessionManager.CurrentMediaSession.CurrentMediaWorkspace;
            return true;
        }

        /// <summary>
        /// Runs the action asynchronously on the UI dispatcher under a monitor on this instance.
        /// </summary>
        private void Do(Action del)
        {
            _dispatcherContext.BeginInvoke(delegate
            {
                // A command arriving while another holds the monitor is dropped, not queued.
                if (!Monitor.TryEnter(this))
                {
                    return;
                }
                try
                {
                    del();
                }
                catch (VelnoLin.Tools.Exceptions.FenterixNotSupportedException ex)
                {
                    _logger.Error("Could not invoke RemoteController Action", ex);
                }
                catch (Exception ex)
                {
                    _logger.Error("Could not invoke RemoteController Action", ex);
                    throw;
                }
                finally
                {
                    // Released in finally so a throwing action does not leave later commands
                    // dropped.
                    Monitor.Exit(this);
                }
            });
        }
    }

    /// <summary>
    /// Identifies a view filter by name only, for filters that need no parameter object.
    /// </summary>
    internal class FilterHandle: IFilterHandle
    {
        public FilterHandle(string filterName)
        {
            Name = filterName;
        }

        public string Name { get; private set; }
    }

}

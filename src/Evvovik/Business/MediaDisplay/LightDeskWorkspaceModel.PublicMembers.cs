/*
 * Public surface of the light desk workspace model. It shows the model's layoutable view and
 * exposes observable state guarded by the shared Lock, such as the layout template, placeholders,
 * visible size and the auto-layout switch. It also offers operations to add, remove, move and
 * scale frames and placeholders. Getters and setters hold Lock only around the backing field and
 * raise change notifications after releasing it. Most operations run their body through
 * ExecuteWithProcessLock, which returns an object that callers cast to the expected type. Any
 * manual move or scale turns AutoRequestLayout off, and switching it back on re-applies viewsets
 * or requests a fresh layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Extensions;
using System.Threading;
using System.Windows;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.Types;
using Evvovik.Business.MediaDisplay.Contracts;
using Evvovik.Presentation.MediaDisplay.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.LightDesk;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using Evvovik.MediaDisplay.Resources.Properties;

namespace Evvovik.Business.MediaDisplay
{
    public partial class LightDeskWorkspaceModel : DynamicMediaWorkspaceBase, ILightDeskWorkspaceModel
    {
        protected static double DefaultAutoLayoutBufferXDirection { get; } = 0.0;
        protected static double DefaultAutoLayoutBufferYDirection { get; } = 0.0;
        protected static int DefaultFrameToVisibleSizeFactor { get; } = 3;
        protected static int DefaultPadding { get; } = 5;
        protected static double DefaultPositioningOffsetXDirection { get; } = 20;
        protected static double DefaultPositioningOffsetYDirection { get; } = 20;
        /// <summary>
        /// 120000 ms is two minutes.
        /// </summary>
        protected static int DefaultProcessLockAcquisitionTimeoutInMilliseconds { get; } = 120000;
        protected static double DefaultVisibleHeight { get; } = 600;
        protected static double DefaultVisibleWidth { get; } = 800;
        /// <summary>
        /// Built from the two defaults above, giving 800 by 600.
        /// </summary>
        protected static Size DefaultVisibleSize { get; } = new Size(DefaultVisibleWidth, DefaultVisibleHeight);
        /// <summary>
        /// These keys name entries in additional data that hold viewset state and order position.
        /// </summary>
        protected static string KeyAdditionalDataExpandedViewset { get; } = "__expandedViewset";
        protected static string KeyAdditionalDataOrderPosition { get; } = "__orderPosition";
        protected static string KeyAdditionalDataIsSessionRestoredViewset { get; } = "__isSessionRestoredViewset";
        protected static string KeyAdditionalDataViewset { get; } = "__viewset";
        protected static int MaximumNumberOfSupportedViewsets { get; } = 1;


        /// <summary>
        /// Registers the workspace view with the layout manager, creating the view on first use.
        /// IsLayoutTableViewInRegistration keeps concurrent calls apart: a call made while another
        /// is registering returns at once. Registration runs outside Lock, and the flag is checked
        /// again afterwards. If the flag was cleared in the meantime, the registration counts as
        /// cancelled, and the view and its commands are unregistered instead of being stored.
        /// </summary>
        public override void Show()
        {
            var createNewView = false;
            var mustUnregister = false;
            var viewAssigned = false;
            var registrationCancelled = false;
            LayoutableView newLightDeskWorkspaceView = null;

            lock (Lock)
            {
                // Another call is already registering, so this one does nothing.
                if (IsLayoutTableViewInRegistration)
                {
                    return;
                }

                newLightDeskWorkspaceView = LightDeskWorkspaceView;
                if (newLightDeskWorkspaceView == null)
                {
                    createNewView = true;
                }

                IsLayoutTableViewInRegistration = true;
            }

            try
            {
                if (createNewView)
                {
                    newLightDeskWorkspaceView = LayoutManager.CreateLayoutableView<ILightDeskWorkspaceView, ILightDeskWorkspaceViewModel, ILightDeskWorkspaceModel>(ContextCategory.All, this, null);
                    newLightDeskWorkspaceView.RegisterContextHelp(Help.HelpFilename,
                                                                  Evvovik.MediaDisplay.Resources.Properties.Resources.
                                                                      HelpTitle, string.Empty);
                }

                LayoutManager.RegisterView(newLightDeskWorkspaceView);

                RegisterCommonCommands(newLightDeskWorkspaceView);
                // From here on the view and its commands are registered and must be undone if a
                // later step fails.
                mustUnregister = true;
                
                lock (Lock)
                {
                    // The flag is still set, so nobody cancelled during the unlocked section; the
                    // view is kept and the flag is cleared.
                    if (IsLayoutTableViewInRegistration)
                    {
                        LightDeskWorkspaceView = newLightDeskWorkspaceView;
                        viewAssigned = true;
                        IsLayoutTableViewInRegistration = false;
                    }
                    else
                    {
                        registrationCancelled = true;
                    }
                }

                // Normal completion ends here; the remaining lines undo a registration that was
                // cancelled.
                if (!registrationCancelled) return;
                // Cleared before undoing, so that if the undo itself throws, the catch block
                // rethrows without unregistering a second time.
                mustUnregister = false;

                UnregisterCommonCommands(newLightDeskWorkspaceView);
                LayoutManager.TryUnregisterView(newLightDeskWorkspaceView);
            }
            catch
            {
                // A view that was already stored is dropped, so the next Show creates a new one.
                if (viewAssigned)
                {
                    lock (Lock)
                    {
                        LightDeskWorkspaceView = null;
                    }
                }
                else if (!registrationCancelled)
                {
                    // Clears the flag so that a later call to Show is not blocked.
                    lock (Lock)
                    {
                        IsLayoutTableViewInRegistration = false;
                    }
                }

                // A failure before registration completed needs no undo and is rethrown unchanged.
                if (!mustUnregister)
                {
                    throw;
                }

                UnregisterCommonCommands(newLightDeskWorkspaceView);
                LayoutManager.TryUnregisterView(newLightDeskWorkspaceView);
                throw;
            }
        }

        //Models
        public bool AutoRequestLayout
        {
            get
            {
                lock (Lock)
                {
                    return ProtectedAutoRequestLayout;
                }
            }
            // Assigning the current value does nothing. Turning it on re-runs HandleViewsetChanged
            // for each viewset container so viewsets are laid out again, and falls back to a plain
            // RequestLayout only when there is no container. Turning it off only records the
            // value.
            set
            {
                lock (Lock)
                {
                    if (value == ProtectedAutoRequestLayout) return;
                    ProtectedAutoRequestLayout = value;
                }

                Logger.DebugFormat($"Setting {nameof(AutoRequestLayout)} to {value}.");
                RaisePropertyChanged(() => AutoRequestLayout);

                if (!value) return;

                var noViewset = true;
                foreach (var viewsetNode in GetViewsetContainers())
                {
                    noViewset = false;
                    HandleViewsetChanged(new ViewsetChangedPayload(viewsetNode.Data.Model.Guid, TryGetOrderPositionOfCurrentElement(), false));
                }
                
                if (noViewset)
                {
                    RequestLayout();
                }
            }
        }

        public ILightDeskLayoutTemplate LayoutTemplate
        {
            get
            {
                lock (Lock)
                {
                    return ProtectedLayoutTemplate;
                }
            }
            protected set
            {
                lock (Lock)
                {
                    // The comparison is by reference, so an equal but distinct template instance
                    // still replaces the stored one and raises a change.
                    if (ReferenceEquals(value, ProtectedLayoutTemplate)) return;
                    ProtectedLayoutTemplate = value;
                }
                RaisePropertyChanged(() => LayoutTemplate);
            }
        }

        public IFenterixReadOnlyList<IPlaceholderModel> Placeholders
        {
            get
            {
                lock (Lock)
                {
                    // Returns the stored list reference; the lock covers only this read, not later
                    // enumeration by the caller.
                    return ProtectedPlaceholders;
                }
            }
        }

        public IPlaceholderModel CurrentPlaceholder
        {
            get
            {
                lock (Lock)
                {
                    return ProtectedCurrentPlaceholder;
                }
            }
            set
            {
                lock (Lock)
                {
                    if (ReferenceEquals(value, ProtectedCurrentPlaceholder)) return;
                    ProtectedCurrentPlaceholder = value;
                }
                RaisePropertyChanged(() => CurrentPlaceholder);
            }
        }

        public Size VisibleSize
        {
            get
            {
                lock (Lock)
                {
                    return ProtectedVisibleSize;
                }
            }
            // A real size change always raises the change and requests a new layout; assigning the
            // same size does neither.
            set
            {
                lock (Lock)
                {
                    if (value == ProtectedVisibleSize) return;
                    ProtectedVisibleSize = value;
                }
                RaisePropertyChanged(() => VisibleSize);

                RequestLayout();
            }
        }

        public bool IsClosing
        {
            get
            {
                lock (Lock)
                {
                    return ProtectedIsClosing;
                }
            }
            protected set
            {
                lock (Lock)
                {
                    if (value == ProtectedIsClosing) return;
                    ProtectedIsClosing = value;
                }
                RaisePropertyChanged(() => IsClosing);
            }
        }

        public bool IsOverlayInUse
        {
            get
            {
                lock (Lock)
                {
                    return ProtectedIsOverlayInUse;
                }
            }
            set
            {
                lock (Lock)
                {
                    if (value == ProtectedIsOverlayInUse) return;
                    ProtectedIsOverlayInUse = value;
                }
                RaisePropertyChanged(() => IsOverlayInUse);
            }
        }

        //Methods
        public void Add(IEnumerable<IMediaSummaryContainer> media, Point anchor, bool centeredAnchor)
        {
            // Calls the overload that reports a result and discards that result.
            Add(media, anchor, centeredAnchor, out _);
        }

        public void ElementEdited()
        {
            // An edit to an element switches automatic layout off under the process lock.
            ExecuteWithProcessLock(data => AutoRequestLayout = false);
        }

        public bool IsFrameInViewsetMode(IMediaFrameModel frame)
        {
            // ExecuteWithProcessLock returns object, so this query and the similar ones below
            // unbox or cast its result.
            return (bool) ExecuteWithProcessLock(data => PerformIsFrameInViewsetMode(frame));
        }

        public bool CanFramePerformViewsetRetake(IMediaFrameModel frame)
        {
            return (bool)ExecuteWithProcessLock(data => PerformCanFramePerformViewsetRetake(frame));
        }

        public bool IsViewsetOpened(IScanModel scanModel)
        {
            return (bool) ExecuteWithProcessLock(data => PerformIsViewsetOpened(scanModel));
        }

        public void Remove(IEnumerable<IPlaceholderModel> placeholdersToRemove)
        {
            ExecuteWithProcessLock(data =>
            {
                // Null or empty input returns without touching the selection.
                if (placeholdersToRemove == null) return null;

                // Materialised once so that Contains, the selection step and the removal all see
                // the same items, even when the input is a lazy sequence.
                var placeholders = placeholdersToRemove as IList<IPlaceholderModel> ?? placeholdersToRemove.ToList();
                if (!placeholders.Any()) return null;

                var currentPlaceholder = CurrentPlaceholder;

                // LDW-298 - Strangely, also non image elements were selected/unselected. Therefore the following check was added.
                if (placeholders.Contains(currentPlaceholder))
                {
                    // The selection is moved before PerformRemove runs, while the current
                    // placeholder has not yet been removed.
                    SelectElementOnRemove(placeholders, currentPlaceholder);
                }

                PerformRemove(null, placeholders, true);
                return null;
            });
        }

        public void RequestLayout()
        {
            // The VisibleSize and AutoRequestLayout setters also land here.
            PerformRequestLayout(false);
        }

        public void ScaleFrame(IMediaFrameModel frame, double delta)
        {
            ExecuteWithProcessLock(data =>
            {
                if (frame == null) return null;

                // The new size comes from CalculateRescaledSize for the given delta; automatic
                // layout is then switched off, as for every manual change.
                var rescaledSize = CalculateRescaledSize(new Size(frame.Width, frame.Height), delta);
                frame.Width = rescaledSize.Width;
                frame.Height = rescaledSize.Height;
                AutoRequestLayout = false;
                return null;
            });
        }

        public void ScalePlaceholder(IPlaceholderModel placeholder, double delta)
        {
            ExecuteWithProcessLock(data =>
            {
                if (placeholder == null) return null;

                var rescaledSize = CalculateRescaledSize(new Size(placeholder.Width, placeholder.Height), delta);
                placeholder.Width = rescaledSize.Width;
                placeholder.Height = rescaledSize.Height;
                AutoRequestLayout = false;
                return null;
            });
        }

        public void SetFramePosition(IMediaFrameModel frame, double x, double y)
        {
            ExecuteWithProcessLock(data =>
            {
                // Only a frame already held in MediaFrames may be moved; null or any other frame
                // throws.
                if (frame == null || !MediaFrames.Contains(frame))
                {
                    throw new FenterixInvalidArgumentException("Parameter invalid", nameof(frame));
                }

                // Negative coordinates are clamped to zero, so x = -15, y = 40 places the frame at
                // (0, 40).
                frame.X = Math.Max(0, x);
                frame.Y = Math.Max(0, y);
                AutoRequestLayout = false;
                return null;
            });
        }

        public void SetLayout(ILightDeskLayoutTemplate layoutTemplate)
        {
            // Null is rejected before the process lock is taken; the LayoutTemplate setter raises
            // a change only when the instance differs.
            Assertion.NotNull(layoutTemplate, () => layoutTemplate);
            var temp = layoutTemplate;

            ExecuteWithProcessLock(data => LayoutTemplate = temp);
        }

        public void SetPlaceholderPosition(IPlaceholderModel placeholder, double x, double y)
        {
            ExecuteWithProcessLock(data =>
            {
                // Same rule as SetFramePosition, applied to placeholders, but the exception
                // carries no message.
                if (placeholder == null || !Placeholders.Contains(placeholder))
                {
                    throw new FenterixInvalidArgumentException();
                }
                placeholder.X = Math.Max(0, x);
                placeholder.Y = Math.Max(0, y);
                AutoRequestLayout = false;
                return null;
            });
        }

        public IScanModel TryGetViewsetScanModel(IMediaFrameModel frame)
        {
            return (IScanModel)ExecuteWithProcessLock(data => PerformTryGetViewsetScanModel(frame));
        }

        public IList<IIdentifyable> GetItems()
        {
            // Maps each leaf of the representation tree to an item. A placeholder leaf yields its
            // placeholder, and a frame leaf yields its frame only when that frame is in
            // MediaFramesInternal. Every other leaf becomes null and is filtered out. Unlike most
            // methods here, it does not take the process lock.
            return RepresentationTree.GetLeaves().Select(leaf => leaf.Data.RepresentsPlaceholder()
                  ? (IIdentifyable)leaf.Data.Placeholder
                  : MediaFramesInternal.Contains(leaf.Data.Frame)
                      ? leaf.Data.Frame
                      : null
                  )
                .Where(identifiable => identifiable != null)
                .ToList();
        }

        public IMediaWorkspaceModelInternal GetInstance()
        {
            return (IMediaWorkspaceModelInternal)ExecuteWithProcessLock(data =>
            {
                // Builds a fresh workspace from the factory that carries this instance's logical
                // type and category names. When a prototype external dependency is set, a
                // dependency bound to the new workspace is created from it; otherwise that
                // property is left unset.
                var workspace = LightDeskWorkspaceFactory();
                workspace.LogicalTypeName = LogicalTypeName;
                workspace.LogicalCategoryName = LogicalCategoryName;

                var extDependency = PrototypeExternalDependency;
                if (extDependency == null)
                {
                    return workspace;
                }

                workspace.InstanceExternalDependency = extDependency.Create(workspace);
                return workspace;
            });
        }

        public void SetPrototypeExternalDependency(IMediaWorkspacePrototypeExternalDependency externalDependency)
        {
            ExecuteWithProcessLock(data =>
            {
                PrototypeExternalDependency = externalDependency;
                return null;
            });
        }

        public void SetTypeNames(string logicalTypeName, string logicalCategoryName)
        {
            ExecuteWithProcessLock(data =>
            {
                LogicalTypeName = logicalTypeName;
                LogicalCategoryName = logicalCategoryName;
                return null;
            });
        }

        public bool CanSetViewFocus(ViewFocusState info)
        {
            return (bool)ExecuteWithProcessLock(data => PerformCanSetViewFocus(info));
        }

        public void SetViewFocus(ViewFocusState info)
        {
            // The current frame is read before the lock is taken. Without a current frame the call
            // silently does nothing, whereas a refusal by PerformCanSetViewFocus throws.
            var currentMediaFrame = CurrentMediaFrame;
            if (currentMediaFrame == null)
            {
                return;
            }

            ExecuteWithProcessLock(data =>
            {
                if (!PerformCanSetViewFocus(info))
                {
                    throw new FenterixInvalidOperationException("Cannot restore finding view state.");
                }

                Logger.DebugFormat($"Restoring view focus state: {info}");

                MFType mfType;
                // The frame type changes only when the persisted ID resolves and differs from the
                // current type. An unknown ID is logged and skipped. Zoom and display focus are
                // applied in either case.
                if (MFTypes.TryGetByPersistenceID(info.LogicalViewTypeName, out mfType))
                {
                    if (currentMediaFrame.GetMFType() != mfType)
                    {
                        ChangeMediaFrame(currentMediaFrame, mfType);
                    }
                }
                else
                {
                    Logger.DebugFormat($"Could not restore media frame type from name: '{info.LogicalViewTypeName}'");
                }

                currentMediaFrame.Zoom = info.Zoom;
                currentMediaFrame.SetDisplayFocus(info.DisplayFocus);

                return null;
            });
        }

        public ViewFocusState GetViewFocus()
        {
            var currentMediaFrame = CurrentMediaFrame;
            var logicalTypeName = LogicalTypeName;

            return (ViewFocusState)ExecuteWithProcessLock(data =>
            {
                // Null when there is no current frame; otherwise a snapshot of the media root,
                // frame type ID, logical type name, focus position, display focus and zoom.
                var result = (currentMediaFrame != null ? new ViewFocusState(
                    currentMediaFrame.MediaRoot,
                    currentMediaFrame.GetMFType().PersistenceID,
                    logicalTypeName,
                    currentMediaFrame.FocusPoint.Position,
                    currentMediaFrame.DisplayFocus,
                    currentMediaFrame.Zoom)
                    : null);

                Logger.DebugFormat($"Returning view focus state: {result}");

                return result;
            });
        }

        /// <summary>
        /// For the Examination3D logical type only the first frame is exported; for any other type,
        /// a new list holding all frames is returned.
        /// </summary>
        public IEnumerable<IMediaFrameModel> ExportableMediaFrames =>
            LogicalTypeName == "Examination3D" ? MediaFrames[0].AsEnumerable() : MediaFrames.ToList();

        /// <summary>
        /// Helper class for saving and restoring viewsets
        /// </summary>
        protected class ViewsetWorkspaceHelperDto
        {
            public Guid ViewsetGuid { get; set; }
            public List<Guid> FrameGuids { get; set; }

            /// <summary>
            /// Starts with Guid.Empty and an empty list, so a DTO without an assigned viewset
            /// reports Guid.Empty.
            /// </summary>
            public ViewsetWorkspaceHelperDto()
            {
                ViewsetGuid = Guid.Empty;
                FrameGuids = new List<Guid>();
            }

            internal static void DefineNestedClassMapV1()
            {
                // Registers version 1 of the metadata map under a fixed type name, with
                // ViewsetGuid mapped as a property and FrameGuids as a list.
                MediaWorkspaceBase.MetaDataMapper.DefineMap<ViewsetWorkspaceHelperDto>(1, "Evvovik.Business.MediaDisplay.ViewsetWorkspaceHelperDto", false)
                .Prop(instance => instance.ViewsetGuid)
                .List(instance => instance.FrameGuids);
            }
        }
    }
}

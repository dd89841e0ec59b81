/*
 * Base for the Sidexis media workspaces. It adds an interaction state, three keyboard commands
 * scoped to the session, zoom, pan and slice scrolling of the current frame, export rendering,
 * frame type conversion after a restore, and read locks on the media it holds. The constructor
 * takes its dependencies from the args object, starts in NoSpecificInteraction, and builds the
 * cancel, close-workspace and render-to-clipboard commands. Derived classes attach these commands
 * to a view with RegisterCommonCommands and detach them with UnregisterCommonCommands.
 * TryLockMedia and UnlockMedia share _mediaLocks, which is keyed by medium Guid, so each medium
 * holds at most one lock container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Locking;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Presentation.Common.Converters;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools;
using VelnoLin.Tools.Commands.Contracts;
using VelnoLin.Tools.Context;
using VelnoLin.Tools.Extensions.Rendering;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.MediaFrame;
using Evvovik.Sidexis.Common.Resources.Properties;

namespace Evvovik.Sidexis.Business.Common.MediaWorkspace
{
    public abstract class SidexisMediaWorkspaceBase : MediaWorkspaceBase, ISidexisMediaWorkspaceModel
    {
        private readonly IFenterixCommand _closeCurrentWorkspaceCommand;
        private readonly IFenterixCommand _cancelInteractionCommand;
        private readonly IFenterixCommand _renderCurrentMediaFrameToClipboardCommand;
        private readonly ShowCurrentWorkspaceWorkflow _showCurrentWorkspaceWorkflow;
        /// <summary>
        /// Backing field of Interaction; it is written through the private setter so that a
        /// property change is raised.
        /// </summary>
        private IInteraction _interaction;

        protected readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;

        protected SidexisMediaWorkspaceBase(SidexisMediaWorkspaceBaseDIArgs diArgs, string logicalTypeName,
            string logicalCategoryName, string title) : base(
            diArgs.BaseDiArgs, logicalTypeName, logicalCategoryName, title)
        {
            MediaFrameTypeConfiguration = diArgs.MFTypeConfiguration;
            MediaFrameFactory = diArgs.MediaFrameFactory;
            MediaCheck = diArgs.MediaCheck;
            RenderService = diArgs.RenderService;
            _showCurrentWorkspaceWorkflow = diArgs.ShowCurrentWorkspaceWorkflow;
            _mediaDescriptorNameResolver = diArgs.MediaDescriptorNameResolver;

            // Starting in the neutral interaction keeps the cancel command disabled until some
            // other interaction is set.
            Interaction = new NoSpecificInteraction();

            _cancelInteractionCommand = FenterixCommandManager.CreateCommand("SidexisMediaWorkspaceBase_CancelCommand",
                ContextCategory.Session,
                o =>
                {
                    // The running interaction is cancelled first, then replaced through
                    // SetInteraction so the InteractionContextChanged hook also runs. The
                    // can-execute predicate keeps this command off while the interaction is
                    // already neutral.
                    Interaction.Cancel();
                    SetInteraction(new NoSpecificInteraction());
                }, o => !(Interaction is NoSpecificInteraction));

            _cancelInteractionCommand.Shortcuts =
                FenterixKeyGestureConverter.GetFenterixCommandShortcutsFromString(Shortcuts.CancelCommand_Shortcut);

            // The command is enabled whenever the current session has a current workspace, yet
            // OnCloseCurrentWorkspace still refuses when only one workspace is open.
            _closeCurrentWorkspaceCommand = FenterixCommandManager.CreateCommand(
                "SidexisMediaWorkspaceBase_CloseCurrentWorkspaceCommand",
                ContextCategory.Session, o => OnCloseCurrentWorkspace(),
                o => MediaSessionManager.CurrentMediaSession?.CurrentMediaWorkspace != null);

            _closeCurrentWorkspaceCommand.Shortcuts =
                FenterixKeyGestureConverter.GetFenterixCommandShortcutsFromString(Shortcuts.CloseCurrentWorkspace_Shortcut);

            _renderCurrentMediaFrameToClipboardCommand =
                FenterixCommandManager.CreateCommand("SidexisMediaWorkspaceBase_RenderCurrentFrameCommand",
                    ContextCategory.Session, o =>
                    {
                        // A copy is adapted and rendered, so the frame on screen keeps its zoom
                        // and settings.
                        var frame = MediaFrameFactory.Copy(CurrentMediaFrame);
                        // The zoom is adapted to show the whole region of interest, so the
                        // clipboard image does not carry the viewer's zoom.
                        frame.Adapt(FrameAdaptMode.ZoomToFitRoi);
                        // The image takes the content size of the displayed frame, not a size
                        // derived from the copy.
                        Clipboard.SetImage(diArgs.RenderService.Render(frame, CurrentMediaFrame.ContentSize));
                    }, o => CurrentMediaFrame != null);

            _renderCurrentMediaFrameToClipboardCommand.Shortcuts =
                FenterixKeyGestureConverter.GetFenterixCommandShortcutsFromString(Shortcuts
                    .CurrentFrameRenderToClipboard);
        }


        protected ISidexisMediaFrameFactory MediaFrameFactory { get; }

        protected MFTypeConfiguration MediaFrameTypeConfiguration { get; }

        protected MediaWorkspaceMediaCheck MediaCheck { get; }
        
        protected IRenderService RenderService { get; }

        public IInteraction Interaction
        {
            get { return _interaction; }
            private set { CompareSetRaiseProperty(ref _interaction, value, () => Interaction); }
        }

        public virtual bool CanHandleInteraction(IInteraction interaction)
        {
            // The neutral interaction is always accepted; any other needs at least one frame that
            // can handle it, so with no frames only the neutral one passes.
            return interaction is NoSpecificInteraction || MediaFrames.Any(frame => frame.CanHandleInteraction(interaction));
        }

        public void SetInteraction(IInteraction interaction)
        {
            // On an interface type this is a reference comparison, so setting the same instance
            // again neither raises a change nor calls the hook.
            if (interaction == Interaction)
                return;

            var oldInteraction = Interaction;
            Interaction = interaction;
            // The hook receives the old and the new interaction after the property has already
            // changed.
            InteractionContextChanged(oldInteraction, interaction);
        }

        protected virtual void InteractionContextChanged(IInteraction oldInteraction, IInteraction newInteraction)
        {
        }

        public virtual void ZoomCurrentMediaFrame(double deltaZoom)
        {
            // Does nothing without a current frame; otherwise the delta is added to the current
            // zoom, e.g. 2.0 + 0.5 requests 2.5 through SetBoundedZoom.
            CurrentMediaFrame?.SetBoundedZoom(CurrentMediaFrame.Zoom + deltaZoom);
        }

        public virtual void PanCurrentMediaFrame(Vector deltaPan)
        {
            // The pan delta is divided by the zoom, so at zoom 2 a delta of (10, 0) shifts the
            // panning by (5, 0).
            CurrentMediaFrame?.SetBoundedPanning(CurrentMediaFrame.Panning + deltaPan / CurrentMediaFrame.Zoom);
        }

        public virtual void ScrollCurrentMediaFrame(double delta)
        {
            // Only volume slice projection frames scroll; for any other frame, or for none, the
            // call is ignored.
            var frame = CurrentMediaFrame as IMediaFrameVolSliceProjection;
            if (frame == null)
                return;

            // The normal is U × V without normalizing, so one unit of delta moves the position by
            // the length of that cross product.
            var normal = Vector3D.CrossProduct(frame.EffectiveSlice.U, frame.EffectiveSlice.V);
            var newPos = frame.FocusPoint.Position + delta * normal; // new frame position

            var frameExtent = frame.Volume.Extent;
            // Only Z is checked, with strict bounds, and an out-of-range step is dropped rather
            // than clamped: with extent Z 0 and SizeZ 100, a Z of 99.5 is applied but 100 or 0 is
            // not.
            if (newPos.Z > frameExtent.Z && newPos.Z < frameExtent.Z + frameExtent.SizeZ)
                CurrentMediaFrame.SetPosition(newPos);
        }

        protected void RegisterCommonCommands(LayoutableView view)
        {
            RegisterCommonCommand(_closeCurrentWorkspaceCommand, view.Id);
            RegisterCommonCommand(_cancelInteractionCommand, view.Id);
            RegisterCommonCommand(_renderCurrentMediaFrameToClipboardCommand, view.Id);
        }

        protected void UnregisterCommonCommands(LayoutableView view)
        {
            UnRegisterCommonCommand(_closeCurrentWorkspaceCommand, view.Id);
            UnRegisterCommonCommand(_cancelInteractionCommand, view.Id);
            UnRegisterCommonCommand(_renderCurrentMediaFrameToClipboardCommand, view.Id);
        }

        private void RegisterCommonCommand(IFenterixCommand command, Guid id)
        {
            // A command is registered only if no command with the same Key is already registered
            // for this view, so repeated calls add no duplicates.
            if (FenterixCommandManager.GetRegisteredCommands(id).All(c => c.Key != command.Key))
            {
                FenterixCommandManager.RegisterCommand(command, id);
            }
        }

        private void UnRegisterCommonCommand(IFenterixCommand command, Guid id)
        {
            // Unregistering goes by Key and only when that key is registered for the view, so a
            // second call is a no-op.
            if (FenterixCommandManager.GetRegisteredCommands(id).Any(c => c.Key == command.Key))
            {
                FenterixCommandManager.UnregisterCommand(command.Key, id);
            }
        }

        private void OnCloseCurrentWorkspace()
        {
            var mediaSession = MediaSessionManager.CurrentMediaSession;

            if (mediaSession == null)
            {
                Logger.Warn($"Closing current workspace by shortcut is not possible: MediaSessionManager.{nameof(MediaSessionManager.CurrentMediaSession)} is NULL");
                return;
            }

            // one viewer session has to be open at any time
            if (mediaSession.OpenMediaWorkspaces.Count == 1)
            {
                return;
            }

            var currentWorkspace = mediaSession.CurrentMediaWorkspace;

            if (currentWorkspace == null)
            {
                Logger.Warn($"Closing current workspace by shortcut is not possible: MediaSessionManager.{nameof(MediaSessionManager.CurrentMediaSession)}.{nameof(mediaSession .CurrentMediaWorkspace)} is NULL");
                return;
            }

            mediaSession.Remove(currentWorkspace);

            // The first remaining workspace in OpenMediaWorkspaces order becomes current, and the
            // workflow then shows it.
            mediaSession.CurrentMediaWorkspace = mediaSession.OpenMediaWorkspaces.FirstOrDefault();
            _showCurrentWorkspaceWorkflow.TryExecute();
        }

        protected override void UpdateMedia()
        {
            base.UpdateMedia();

            // Counts the distinct patient Guids over all media after the base update; an empty
            // workspace gives 0 and passes.
            var differentPatientsMedia = Media.Select(medium => medium.RootNode.Patient).ToArray().Select(it => it.Guid)
                .Distinct()
                .Count();

            Assertion.IsTrue(differentPatientsMedia <= 1,
                "Media from multiple patients must not be contained in a single sidexis workspace");
        }

        protected override IEnumerable<FrameRestorationResult> OnAfterFromDto(
            IEnumerable<FrameRestorationResult> frames)
        {
            // The Select is lazy, so the type conversion runs when the caller enumerates the
            // result, not when this method returns.
            return base.OnAfterFromDto(frames).Select(f =>
            {
                // Frames that failed to restore pass through untouched.
                if (!f.HasError)
                {
                    var frame = f.Frame;
                    var currentMfType = frame.GetMFType();

                    MFType newType;
                    if (MediaFrameTypeConfiguration.RequiresTypeConversion(currentMfType, out newType))
                    {
                        // The frame is changed in place, and the same result object is returned
                        // whether or not the type change happens.
                        MediaFrameFactory.TryChangeMediaFrameType(frame, newType);
                    }
                }

                return f;
            });
        }

        public override BitmapSource RenderExportableImageView(ExportableImageViewInfo viewInfo, Size desiredSize,
            VisualScaling overlayScalingFactor, out double? resolution)
        {
            // Single throws unless exactly one frame has the requested view id.
            var originalFrame = MediaFrames.Single(frame => frame.Guid == viewInfo.ViewId);
            var frame = MediaFrameFactory.Copy(originalFrame);
            // The copy is given the data filter parameters and frame references of the original
            // before it is adapted.
            MediaFrameHacks.UpdateDataFilterParameterAndFrameReferencesHack(originalFrame, frame);

            // The copy is cropped to its region of interest, so the export shows nothing outside
            // the ROI and the displayed frame stays unchanged.
            frame.Adapt(FrameAdaptMode.CropOutsideRoi);

            // The using declaration disposes the renderer when the method returns; it is null when
            // no renderer fits the frame.
            using var renderer = RenderService.TryGetRenderer<IMediaFrameModelRenderer>(frame);
            if (renderer != null)
            {
                double absScale;
                var bmp = renderer.Render(desiredSize, overlayScalingFactor, null, out absScale);

                // For example, an absScale of 0.1 gives a resolution of 254; an absScale of 0
                // gives infinity, since double division does not throw.
                resolution = 25.4 / absScale;
                return bmp;
            }

            Logger.Warn($"Cannot render frame for export view item: {viewInfo.ViewId}");
            // Without a renderer both the bitmap and the resolution come back null.
            resolution = null;
            return null;
        }

        /// <summary>
        /// Holds one lock container per medium Guid, covering that medium and all of its child
        /// models.
        /// </summary>
        private readonly Dictionary<Guid, ILockContainer> _mediaLocks = new Dictionary<Guid, ILockContainer>();

        /// <summary>
        /// Read-locks the trees of the given media for as long as they stay in the workspace, so that no other station
        /// changes or deletes them meanwhile; media already locked by the workspace keep their locks. False, with none
        /// of the new locks kept, when another station holds a lock that stands against them. A safe lock (lockSafe) is
        /// a read lock as well.
        /// </summary>
        protected bool TryLockMedia(IEnumerable<IMediaBaseModel> media, bool lockSafe = false)
        {
            var taken = new List<Guid>();
            try
            {
                // Media already in _mediaLocks are skipped, so they keep their existing lock and
                // are not released if this call fails.
                foreach (var medium in media.Where(it => !_mediaLocks.ContainsKey(it.Guid)).ToList())
                {
                    // The patient Guid is null when the root node or the patient is missing, and
                    // it goes into every request as it is.
                    var patientGuid = medium.RootNode?.Patient?.Guid;
                    // One Acquire per medium requests Media-type read locks for the medium itself
                    // and every child model.
                    _mediaLocks[medium.Guid] = Locker.Acquire(medium.GetSelfAndAllChildrenModels()
                        .Select(it => new LockRequest(it.Guid, LockLevel.Read, LockType.Media, patientGuid)));
                    // Only the locks taken in this call are recorded, so the rollback below
                    // releases nothing that was held before.
                    taken.Add(medium.Guid);
                }

                return true;
            }
            catch (LockException exception)
            {
                Logger.Warn("The media of the workspace could not be locked.", exception);
                taken.ForEach(UnlockMedia);
                return false;
            }
        }

        /// <summary>
        /// Releases the workspace's locks on the tree of a medium that leaves it.
        /// </summary>
        protected void UnlockMedia(IMediaBaseModel medium)
        {
            UnlockMedia(medium.Guid);
        }

        private void UnlockMedia(Guid mediumGuid)
        {
            if (_mediaLocks.TryGetValue(mediumGuid, out var locks))
            {
                // The entry is removed before Dispose, so the dictionary no longer lists the
                // medium even if Dispose throws; an unknown Guid is a no-op.
                _mediaLocks.Remove(mediumGuid);
                locks.Dispose();
            }
        }
    }
}

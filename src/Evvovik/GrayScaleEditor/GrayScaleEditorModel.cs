/*
 * Holds the state of a grayscale editor for one volume. It keeps three frames built from the
 * volume: an axial slice, a TSA slice and a 3D perspective view. It also saves the grayscale
 * adjustment the volume had at construction, plus a processing token and a callback that end the
 * edit. The two planar frames take grayscale input, and their context menu can swap the frame
 * type; this recreates the frame and raises SelectedFramesChanged. Apply writes a new adjustment
 * and reports success, while Cancel reports cancellation and restores the saved adjustment; both
 * then invoke the callback with null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.GrayScaleEditor.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Interaction;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools;
using VelnoLin.Tools.Callbacks;

namespace Evvovik.GrayScaleEditor
{
    /// <summary>
    /// Each value is its own bit so several frames can be reported at once, e.g. Left | Middle is 3
    /// and All is 7.
    /// </summary>
    [Flags]
    internal enum SelectedFrames : byte
    {
        None = 0,
        Left = 1,
        Middle = 2,
        Right = 4,
        All = Left | Middle | Right
    }
}

namespace Evvovik.GrayScaleEditor.Models
{
    internal sealed class GrayScaleEditorModel
    {
        private readonly ChangeViewContextMenuHelper _changeViewContextMenuHelper;
        private readonly ISidexisMediaFrameFactory _sidexisMediaFrameFactory;
        private readonly IVolumeModel _volume;
        private readonly ProcessingToken<IVolumeModel> _processingToken;
        private readonly CallbackWrapper _callback;
        /// <summary>
        /// Snapshot of the volume's adjustment at construction; Apply never updates it, so Reset
        /// and Cancel always return to the state before editing began.
        /// </summary>
        private readonly GrayscaleAdjustment _currentVoiLut;

        /// <summary>
        /// Icon keys of the menu entries matching each planar frame's current type, filled through
        /// out parameters in CreatContextMenu; null when no entry matches or its key is blank.
        /// </summary>
        private string _leftContextMenuItemIconUri;
        private string _middleContextMenuItemIconUri;


        public event EventHandler<SelectedFramesChangedEventArgs> SelectedFramesChanged;


        public IMediaFrameModel MediaFrameModelLeft { get; private set; }

        public IMediaFrameModel MediaFrameModelMiddle { get; private set; }

        /// <summary>
        /// Get-only, so a context menu action never replaces it; null when the factory's 3D frame
        /// is not an IMediaFrameVol3DModel.
        /// </summary>
        public IMediaFrameVol3DModel MediaFrameModelRight { get; }

        public GrayScaleEditorModel(ISidexisMediaFrameFactory sidexisMediaFrameFactory, ChangeViewContextMenuHelper changeViewContextMenuHelper, IVolumeModel volume, ProcessingToken<IVolumeModel> processingToken, CallbackWrapper callback)
        {
            _changeViewContextMenuHelper = changeViewContextMenuHelper;
            _sidexisMediaFrameFactory = sidexisMediaFrameFactory;
            _volume = volume;
            _processingToken = processingToken;
            _callback = callback;
            _currentVoiLut = _volume.EffectiveGrayscaleAdjustment;

            MediaFrameModelLeft = _sidexisMediaFrameFactory.CreateFrame(_volume, MFTypes.PlanarSliceAxial);
            MediaFrameModelMiddle = _sidexisMediaFrameFactory.CreateFrame(_volume, MFTypes.PlanarSliceTSA);
            MediaFrameModelRight = _sidexisMediaFrameFactory.CreateFrame(_volume, MFTypes.Perspective3D) as IMediaFrameVol3DModel;
            if (MediaFrameModelRight != null)
                MediaFrameModelRight.Mesh = null;

            // set interaction to enable grayscale input
            SetInteractionMode(new GrayscaleInteraction());
        }


        #region Create Context Menu

        /// <summary>
        /// Each item's action calls ExecuteSelectedFramesChanged for this frame, and the filter
        /// drops Perspective3D so a planar frame cannot become 3D. The sequence is materialized
        /// once because it is searched and then returned. The icon comes from the item whose text
        /// equals the text resource of the frame's current type.
        /// </summary>
        private IEnumerable<ContextMenuItem> CreateChangeFrameTypeItems(IMediaFrameViewModelVolProjection frame, out string iconUri)
        {
            var items = _changeViewContextMenuHelper.CreateItems(frameType => ExecuteSelectedFramesChanged(frame, frameType),
                frameType => frameType != MFTypes.Perspective3D);
            var itemsList = items as IList<ContextMenuItem> ?? items.ToList();
            var itemWithSelectedFrameType = itemsList.FirstOrDefault(item => item.Text == frame.Model.GetMFType().ToTextResource());
            iconUri = string.IsNullOrWhiteSpace(itemWithSelectedFrameType?.IconResourceKey) ? null : itemWithSelectedFrameType.IconResourceKey;
            return itemsList;
        }

        /// <summary>
        /// Creates the context menu for the given frame.
        /// </summary>
        public void CreatContextMenu(IMediaFrameViewModelVolProjection frame)
        {
            // The 3D frame gets no change-view menu, and a null frame is ignored.
            if (frame == null || MediaFrameModelRight == frame.Model)
            {
                return;
            }

            if (MediaFrameModelLeft == frame.Model)
            {
                frame.ContextMenuConfig.Children.Add(new ContextMenuItem(Resources.ChangeViewContextMenuItem, Resources.ChangeViewContextMenuItem,
                    CreateChangeFrameTypeItems(frame, out _leftContextMenuItemIconUri), iconResourceKey: _leftContextMenuItemIconUri));
            }

            if (MediaFrameModelMiddle == frame.Model)
            {

                frame.ContextMenuConfig.Children.Add(new ContextMenuItem(Resources.ChangeViewContextMenuItem, Resources.ChangeViewContextMenuItem,
                    CreateChangeFrameTypeItems(frame, out _middleContextMenuItemIconUri), iconResourceKey: _middleContextMenuItemIconUri));
            }
        }

        #endregion


        #region Execute Context Menu Action

        /// <summary>
        /// Changes the <see cref="IMediaFrameModel"/> Type on the selected frame.
        /// </summary>
        private void ExecuteSelectedFramesChanged(IMediaFrameViewModelVolProjection frame, MFType frameType)
        {
            // Interaction is turned off while frames are rebuilt. The finally block restores
            // grayscale interaction even on early return or exception, and it also reaches the
            // frame just created by the factory.
            try
            {
                SetInteractionMode(new NoSpecificInteraction());
                var selectedFrames = SelectedFrames.None;
                // Frames are matched by Guid, so one call replaces only the frame whose model
                // raised the menu action.
                if (frame?.Model?.Guid == MediaFrameModelLeft?.Guid)
                {
                    MediaFrameModelLeft = _sidexisMediaFrameFactory.CreateFrame(_volume, frameType);
                    selectedFrames |= SelectedFrames.Left;
                }
                if (frame?.Model?.Guid == MediaFrameModelMiddle?.Guid)
                {
                    MediaFrameModelMiddle = _sidexisMediaFrameFactory.CreateFrame(_volume, frameType);
                    selectedFrames |= SelectedFrames.Middle;
                }

                // A frame matching neither planar model changes nothing and raises no event.
                if (selectedFrames == SelectedFrames.None)
                {
                    return;
                }
                SelectedFramesChanged?.Invoke(this, new SelectedFramesChangedEventArgs(selectedFrames));
            }
            finally
            {
                SetInteractionMode(new GrayscaleInteraction());
            }
        }

        #endregion

        /// <summary>
        /// Relative values are narrowed to float. The volume is updated before OnSuccess so the
        /// token receives the new adjustment; grayscale interaction stays on.
        /// </summary>
        public void Apply(double relativeCenter, double relativeWidth, double boneValueShift)
        {
            _volume.EffectiveGrayscaleAdjustment = new GrayscaleAdjustment(
                (float)relativeCenter,
                (float)relativeWidth,
                (float)boneValueShift
            );

            _processingToken.OnSuccess(_volume);
            _callback.Callback?.Invoke(null);
        }

        public void Cancel()
        {
            // Order matters: cancellation is reported before the saved adjustment is written back,
            // and the callback runs last.
            _processingToken.OnCancellation();
            SetInteractionMode(new NoSpecificInteraction());
            Reset();
            _callback.Callback?.Invoke(null);
        }

        /// <summary>
        /// Returns the snapshot so a caller can also reset its own displayed values to match the
        /// volume.
        /// </summary>
        public GrayscaleAdjustment Reset()
        {
            _volume.EffectiveGrayscaleAdjustment = _currentVoiLut;
            return _currentVoiLut;
        }

        /// <summary>
        /// Only the planar frames receive the interaction; the 3D frame is left unchanged.
        /// </summary>
        public void SetInteractionMode(IInteraction interaction)
        {
            MediaFrameModelLeft?.SetInteraction(interaction);
            MediaFrameModelMiddle?.SetInteraction(interaction);
        }

        public void SetInteractionMode(bool grayscaleEnabled)
        {
            SetInteractionMode(grayscaleEnabled ? new GrayscaleInteraction() : (IInteraction)new NoSpecificInteraction());
        }
    }
}

namespace Evvovik.Exposure.Client.Viewsets.Editor.ViewModels
{
    using System;
    using EventArgs;
    using Enums;
    using VelnoLin.Presentation.Common;

    /// <summary>
    /// This class defines a view model for a <see cref="Views.LockedView"/>.
    /// This view can be shown to indicate that the <see cref="EditorViewModel"/> is currently locked
    /// (an another instance of this editor has got the lock). In this case, the files associated
    /// to the edtior cannot be used, so that all writing accesses are locked.
    /// </summary>
    internal sealed class LockedViewModel
        : ViewModelBase
    {
        #region Fields

        private readonly Action<Mode> _changeMode;

        #endregion

        #region Properties

        /// <summary>
        /// The associated <see cref="EditorViewModel"/>.
        /// </summary>
        public EditorViewModel EditorViewModel { get; }

        #endregion

        #region Construction and Destruction

        public LockedViewModel(
            EditorViewModel editorViewModel, Action<Mode> changeMode)
        {
            EditorViewModel = editorViewModel;
            _changeMode = changeMode;

            // The handler is attached to EditorViewModel and never removed here, so this view
            // model lives as long as the editor view model does.
            EditorViewModel.ModeChanged += HandleModeChanged;
        }

        #endregion

        #region Helpers

        #region Event Handling

        /// <summary>
        /// Handles the changing of the <see cref="EditorViewModel.Mode"/>.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The corresponding arguments.</param>
        private void HandleModeChanged(object sender, ModeChangedEventArgs e)
        {
        }

        #endregion

        #endregion
    }
}

using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage
{
    /// <summary>
    /// Mode for the modal dialog regarding to which buttons are shown
    /// </summary>
    public enum DialogMode
    {
        /// <summary>
        /// Chooses whether the dialog offers Cancel or Discard next to Save.
        /// </summary>
        SaveCancel,
        SaveDiscard,

        /// <summary>
        /// Saving the session under a new name: the dialog offers Cancel.
        /// </summary>
        SaveAsNew,

        /// <summary>
        /// The session has unsaved changes: the dialog offers Discard.
        /// </summary>
        UnsavedChanges,

        /// <summary>
        /// The workspace is being closed: the dialog offers Cancel.
        /// </summary>
        WorkspaceClose
    }

    /// <summary>
    /// Callback to ask for unsaved session changes before media locking
    /// </summary>
    public interface ISaveSessionInteractionHandler
    {
        /// <summary>
        /// Called by the MediaLockingActivityConstraint. Shows a modal dialog to ask for unsaved session changes.
        /// </summary>
        /// <param name="mode">the mode type</param>
        /// <param name="patientGuid">the patient GUID where changes should be saved</param>
        /// <param name="originalTitle">the title that should be show (e.g. sop ev. instance date)</param>
        InteractionResult AskForSave(DialogMode mode, Guid patientGuid, string originalTitle = null);
    }
}

/*
 * Adapter contract exposing the current media selection and the call that hands it to a workspace.
 */
using System;
using System.Collections.Generic;

namespace VelnoLin.Presentation.Controls.Contracts.OpenMedia
{
    public interface IOpenMediaModelAdapter
    {
        /// <summary>
        /// Carries no arguments, so handlers must read SelectedMediaModels again to get the new
        /// selection.
        /// </summary>
        event Action SelectedMediaModelsChanged;

        IEnumerable<ISelectedMediaModel> SelectedMediaModels { get; }

        void OpenSelectedMediaInWorkspace(IWorkspaceInfo workspace);
    }
}

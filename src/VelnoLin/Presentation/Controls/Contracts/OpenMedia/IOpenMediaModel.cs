/*
 * Model contract for picking a workspace: two lists of candidate workspaces, one for new and one
 * for open ones, with change notifications, plus a call that acts on the chosen one.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace VelnoLin.Presentation.Controls.Contracts.OpenMedia
{
    public interface IOpenMediaModel: INotifyPropertyChanged
    {
        IEnumerable<ISuitableWorkspaceInfo> SuitableNewWorkspaces { get; }
        
        IEnumerable<ISuitableWorkspaceInfo> SuitableOpenWorkspaces { get; }

        /// <summary>
        /// Takes IWorkspaceInfo, so an entry from either list can be passed directly.
        /// </summary>
        void Open(IWorkspaceInfo workspace);
    }

    
}

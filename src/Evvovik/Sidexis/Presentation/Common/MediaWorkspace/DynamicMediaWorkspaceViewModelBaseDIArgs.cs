/*
 * Carries the constructor dependencies of DynamicMediaWorkspaceViewModelBase: the base class
 * arguments, passed on unchanged, and the change-view menu helper, which is readable only inside
 * this assembly.
 */
namespace Evvovik.Sidexis.Presentation.Common.MediaWorkspace
{
    public class DynamicMediaWorkspaceViewModelBaseDIArgs
    {
        public DynamicMediaWorkspaceViewModelBaseDIArgs(SidexisMediaWorkspaceViewModelBaseDIArgs baseArgs, ChangeViewContextMenuHelper changeViewContextMenuHelper)
        {
            BaseArgs = baseArgs;
            ChangeViewContextMenuHelper= changeViewContextMenuHelper;
        }

        public SidexisMediaWorkspaceViewModelBaseDIArgs BaseArgs { get; }
        internal ChangeViewContextMenuHelper ChangeViewContextMenuHelper { get; }
    }
}

using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;

namespace VelnoLin.Shell.Contracts.Events.EventArgs
{
    /// <summary>
    /// The workspace that stands in when no workspace view is registered; listeners know it by its
    /// description "EmptyWorkspace".
    /// </summary>
    public static class EmptyWorkspace
    {
        public const string Description = "EmptyWorkspace";

        public static LayoutableView Create()
        {
            return new LayoutableView(null, ContextCategory.Workspace, Description);
        }
    }
}

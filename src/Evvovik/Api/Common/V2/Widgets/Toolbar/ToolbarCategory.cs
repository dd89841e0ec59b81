namespace Evvovik.Api.Common.V2.Widgets.Toolbar
{
    /// <summary>
    /// The toolbars a media frame widget is placed on: the main toolbar, those of all examination
    /// workspaces, or the one of a single workspace.
    /// </summary>
    public enum ToolbarCategory
    {
        Workspace2D,
        MainToolbar,
        ExaminationToolbars,
        Workspace3D,
        WorkspaceCompare,
        WorkspacePrintPreview
    }
}

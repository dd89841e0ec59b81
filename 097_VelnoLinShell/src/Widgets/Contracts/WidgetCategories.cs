namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    /// Predefined widget categories.
    /// </summary>
    public enum WidgetCategories
    {
        /// <summary>
        /// Category for widgets outside the predefined groups.
        /// </summary>
        UserDefined,
        FrameManipulation,
        WorkspaceManipulation,
        Info,
        Layout,
        Analysis,
        Printing
    }
}

namespace VelnoLin.Tools.Context
{
    /// <summary>
    /// The context categories by the area of the user interface that shows a view.
    /// </summary>
    public static class ContextCategories
    {
        /// <summary>
        /// The overlay that locks user input while work runs; the shell shows it in its top-most layer, above
        /// every form.
        /// </summary>
        public const ContextCategory ModalUserInput = ContextCategory.SystemModalForm;

        /// <summary>
        /// The categories of the screens, which share the shell's work area: one screen at a time, a screen shown
        /// replaces the one before it and is the current workspace. The plug-ins' workspaces, home screen, home view,
        /// patient list, media selection, light desk, compare desk and import screens, 3D examination, print preview
        /// and file selection, export overview, image and e-mail export, exposure, the V3 API's export view, panorama editor.
        /// And the related media session: a saved session dragged from the session gallery is dropped on the work area.
        /// </summary>
        public static readonly ContextCategory[] WorkArea =
        {
            ContextCategory.Workspace, ContextCategory.Main, ContextCategory.Content, ContextCategory.PatientView,
            ContextCategory.MediaManagement, ContextCategory.All, ContextCategory.Examination3D,
            ContextCategory.Presentation, ContextCategory.Datasheet, ContextCategory.ExportImages,
            ContextCategory.EmailExport, ContextCategory.FrontEnd, ContextCategory.ImageAnalysis,
            ContextCategory.PanoramaExam, ContextCategory.RelatedMediaSession
        };

        /// <summary>
        /// Areas of the application's main window.
        /// </summary>
        public static class Presentation
        {
            public const ContextCategory WorkflowTopAreaView = ContextCategory.WorkflowTopAreaView;

            public const ContextCategory MenuBar = ContextCategory.MenuBar;
        }
    }
}

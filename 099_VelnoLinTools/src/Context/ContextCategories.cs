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
        /// Areas of the application's main window.
        /// </summary>
        public static class Presentation
        {
            public const ContextCategory WorkflowTopAreaView = ContextCategory.WorkflowTopAreaView;

            public const ContextCategory MenuBar = ContextCategory.MenuBar;
        }
    }
}

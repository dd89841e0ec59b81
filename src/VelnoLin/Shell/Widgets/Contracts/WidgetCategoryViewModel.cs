namespace VelnoLin.Shell.Widgets.Contracts
{
    /// <summary>
    ///     Object to represent secondary information about the category of a widget
    /// </summary>
    public class WidgetCategoryViewModel
    {
        /// <summary>
        /// Backing field with a plain setter; no change notification is raised.
        /// </summary>
        private string _displayName;

        /// <summary>
        ///     Gets or sets the icon.
        /// </summary>
        /// <value>
        ///     The icon.
        /// </value>
        public string Icon { get; set; }

        /// <summary>
        ///     Gets or sets the name of the display.
        /// </summary>
        /// <value>
        ///     The name of the display.
        /// </value>
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
            }
        }
    }
}

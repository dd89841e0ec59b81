using System;
using System.Collections.Generic;
using VelnoLin.Tools.Types;

namespace Evvovik.ToolsArea.Client {
    /// <summary>
    /// ToolSections are used to group tools in the ToolsArea
    /// </summary>
    public class SectionViewModel : NotifyPropertyChangedBase
    {
        #region fields

        private ToolViewModel _selectedTool;
        #endregion

        #region constructor
        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="displayName">Name of the ToolSection</param>
        /// <param name="tools">All tools that belong to this ToolSection</param>
        [Obsolete("Use the constructor that accepts an unique key!")]
        public SectionViewModel(string displayName, IReadOnlyList<ToolViewModel> tools)
            : this("Unspecified", displayName, tools)
        {
        }
        /// <summary>
        /// Tools is kept as passed and may be null; ToolsAreaViewModel skips sections whose Tools
        /// is null.
        /// </summary>
        public SectionViewModel(string key, string displayName, IReadOnlyList<ToolViewModel> tools)
        {
            Key = key;
            DisplayName = displayName;
            Tools = tools;
        }

        #endregion

        #region properties

        /// <summary>
        /// Gets the key.
        /// </summary>
        /// <value>The key.</value>
        public string Key { get; private set; }

        /// <summary>
        /// Gets the name of the toolsection.
        /// </summary>
        public string DisplayName { get; private set; }

        /// <summary>
        /// Gets the tools.
        /// </summary>
        public IReadOnlyList<ToolViewModel> Tools { get; private set; }

        /// <summary>
        /// Gets or sets the selected tool.
        /// </summary>
        public ToolViewModel SelectedTool
        {
            get { return _selectedTool; }
            set
            {
                // Setting the same tool again still raises the change and re-executes its show
                // command, which closes and recreates the current tool view.
                _selectedTool = value;

                // Listeners see the new selection before the tool content is built; null clears
                // the selection without showing anything.
                RaisePropertyChanged("SelectedTool");
                _selectedTool?.ShowToolCommand?.Execute(null);
            }
        }

        #endregion
    }
}

using System;
using System.Windows.Input;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Tools.Types;

namespace Evvovik.ToolsArea.Client {
    /// <summary>
    /// A model, that represents a tool
    /// </summary>
    public class ToolViewModel : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Tools built with this constructor all share the key "Unspecified", so their keys are not
        /// unique.
        /// </summary>
        [Obsolete("Use the constructor that accepts an unique key!")]
        public ToolViewModel(string displayName, Action showTool, Uri icon) 
            : this("Unspecified", displayName, showTool, icon)
        {
        }

        public ToolViewModel(string key, string displayName, Action showTool, Uri icon)
        {
            Key = key;
            DisplayName = displayName;
            Icon = icon;
            // The command wraps showTool; SectionViewModel runs it whenever this tool is selected.
            ShowToolCommand = new FenterixUICommand(showTool);
        }
        /// <summary>
        /// Gets the unique key identifying this tool.
        /// </summary>
        /// <value>The key.</value>
        public string Key { get; private set; }
        /// <summary>
        /// Gets the name of the tool.
        /// </summary>
        public string DisplayName { get; }
        /// <summary>
        /// Gets the icon.
        /// </summary>
        public Uri Icon { get; }
        /// <summary>
        /// Gets the command to show the tool.
        /// </summary>
        public ICommand ShowToolCommand { get; }
    }
}

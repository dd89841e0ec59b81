/*
 * Describes a context menu entry that can show its own label and icon when checked, built on the
 * shared menu item type. Each of the three constructors passes the common arguments (a command,
 * delegates or child items) to the base class, then stores the same checked-state values.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace VelnoLin.Presentation.Common.Contracts.ContextMenu
{
    public class ContextMenuToggleItem : ContextMenuItem
    {
        /// <summary>
        /// Command-driven form: the isChecked predicate and other common values go to the base
        /// constructor, while the checked text and icon key stay here.
        /// </summary>
        public ContextMenuToggleItem(string name, string text, string isCheckedText, ICommand command, string toolTip = null, string iconResourceKey = null, string categoryKey = null, Func<bool> isChecked = null, string isCheckedIconResourceKey = null)
            : base(name, text, command, toolTip, iconResourceKey, categoryKey, isChecked)
        {
            IsCheckedText = isCheckedText;
            // Both properties start with the same checked text.
            CheckedStateText = isCheckedText;
            IsCheckedIconResourceKey = isCheckedIconResourceKey;
        }

        /// <summary>
        /// Delegate-driven form: only this overload forwards canExecute and disabledStateToolTip to
        /// the base.
        /// </summary>
        public ContextMenuToggleItem(string name, string text, string isCheckedText, Action execute, Func<bool> canExecute = null, string toolTip = null, string iconResourceKey = null, string categoryKey = null, Func<bool> isChecked = null, string disabledStateToolTip = null, string isCheckedIconResourceKey = null)
            : base(name, text, execute, canExecute, toolTip, iconResourceKey, categoryKey, isChecked, disabledStateToolTip)
        {
            IsCheckedText = isCheckedText;
            CheckedStateText = isCheckedText;
            IsCheckedIconResourceKey = isCheckedIconResourceKey;
        }

        /// <summary>
        /// Submenu form that takes child items instead of an action.
        /// </summary>
        public ContextMenuToggleItem(string name, string text, string isCheckedText, IEnumerable<ContextMenuItem> items, string toolTip = null, string iconResourceKey = null, string categoryKey = null, Func<bool> isChecked = null, string isCheckedIconResourceKey = null)
            : base(name, text, items, toolTip, iconResourceKey, categoryKey, isChecked)
        {
            IsCheckedText = isCheckedText;
            CheckedStateText = isCheckedText;
            IsCheckedIconResourceKey = isCheckedIconResourceKey;
        }

        /// <summary>
        /// Key that points to the resource used for the menu item icon when the item is checked.
        /// </summary>
        public string IsCheckedIconResourceKey { get; set; }

        /// <summary>
        /// Text that is displayed when the item is checked.
        /// </summary>
        public string IsCheckedText { get; set; }
    }
}

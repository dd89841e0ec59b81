using System;
using System.Windows;

namespace VelnoLin.Shell.Contracts.Dialog
{
    /// <summary>
    /// Options dialog entry; the control is built on demand.
    /// </summary>
    public class DialogRegistration
    {
        readonly Func<UIElement> _dialogControlFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="DialogRegistration"/> class.
        /// </summary>
        /// <param name="menuEntryText">The menu entry text.</param>
        /// <param name="canContentScroll">if set to <c>true</c> [can content scroll].</param>
        /// <param name="dialogControlFactory">The dialog factory to get the dialog control</param>
        public DialogRegistration(string menuEntryText, bool canContentScroll, Func<UIElement> dialogControlFactory)
        {
            _dialogControlFactory = dialogControlFactory;
            MenuEntryText = menuEntryText;
            CanContentScroll = canContentScroll;
        }

        public string MenuEntryText { get; private set; }

        public bool CanContentScroll { get; private set; }

        /// <summary>
        /// Each read invokes the factory again, so callers get a new control on every access unless
        /// the factory caches one.
        /// </summary>
        public UIElement DialogControl { get { return _dialogControlFactory.Invoke(); } }
    }
}

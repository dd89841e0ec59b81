/*
 * Keeps about-dialog entries, each a menu text with a factory for its content, and signals changes
 * through RegistrationsChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace VelnoLin.Shell.Contracts.Dialog
{
    public interface IAboutDialogRegistrar
    {
        event Action RegistrationsChanged;

        IEnumerable<DialogRegistration> Registrations { get; }

        void RegisterDialogFactory(string menuEntryText, Func<UIElement> dialogControlFactory, bool canContentScroll = false);
    }
}

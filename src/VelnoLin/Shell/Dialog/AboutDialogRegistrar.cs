using System;
using System.Collections.Generic;
using System.Windows;
using VelnoLin.Shell.Contracts.Dialog;

namespace VelnoLin.Shell.Dialog
{
    /// <summary>
    /// The entries of the about menu: each registration names its menu entry and builds its dialog control on demand.
    /// </summary>
    public class AboutDialogRegistrar : IAboutDialogRegistrar
    {
        private readonly List<DialogRegistration> _registrations = new List<DialogRegistration>();

        public event Action RegistrationsChanged;

        public IEnumerable<DialogRegistration> Registrations => _registrations.ToArray();

        public void RegisterDialogFactory(string menuEntryText, Func<UIElement> dialogControlFactory, bool canContentScroll = false)
        {
            _registrations.Add(new DialogRegistration(menuEntryText, canContentScroll, dialogControlFactory));
            RegistrationsChanged?.Invoke();
        }
    }
}

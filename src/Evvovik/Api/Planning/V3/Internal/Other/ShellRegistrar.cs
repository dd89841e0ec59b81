/*
 * Lets API clients add an about-dialog menu entry and a static help menu item to the shell. Each
 * method asserts its arguments before forwarding to the matching shell service, so invalid input
 * never reaches the shell.
 */
using System;
using System.Windows;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Contracts.Help;
using Evvovik.Api.Planning.V3.Configuration;

namespace Evvovik.Api.Planning.V3.Internal.Other
{
    internal class ShellRegistrar : IShellRegistrar
    {
        private readonly IAboutDialogRegistrar _aboutDialogRegistrar;
        private readonly IHelpManager _helpManager;

        public ShellRegistrar(IAboutDialogRegistrar aboutDialogRegistrar, IHelpManager helpManager)
        {
            _aboutDialogRegistrar = aboutDialogRegistrar;
            _helpManager = helpManager;
        }

        public void RegisterAboutDialog(string menuEntryText, bool canContentScroll, Func<UIElement> dialogControlFactory)
        {
            // Blank menu text or a missing factory is rejected here, before anything is
            // registered.
            Assertion.NotNullOrWhiteSpace(menuEntryText, () => menuEntryText);
            Assertion.NotNull(dialogControlFactory, () => dialogControlFactory);

            // The shell gets the factory rather than a built control, and canContentScroll moves
            // to the last argument.
            _aboutDialogRegistrar.RegisterDialogFactory(menuEntryText, dialogControlFactory, canContentScroll);
        }

        public void RegisterStaticHelpItem(string menuItemTitle, string helpFileName)
        {
            Assertion.NotNullOrWhiteSpace(menuItemTitle, () => menuItemTitle);
            Assertion.NotNullOrWhiteSpace(helpFileName, () => helpFileName);

            // The help manager takes the file name first and the title second, the reverse of this
            // method's parameter order.
            _helpManager.RegisterGlobalHelpItem(helpFileName, menuItemTitle);
        }
    }
}

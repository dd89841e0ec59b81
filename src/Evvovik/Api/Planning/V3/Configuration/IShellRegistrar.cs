/*
 * Contract for shell additions: an about dialog whose content comes from a UIElement factory, and
 * a static help entry that names a help file.
 */
using System;
using System.Windows;

namespace Evvovik.Api.Planning.V3.Configuration {
  public interface IShellRegistrar {
    void RegisterAboutDialog(string menuEntryText, bool canContentScroll, Func<UIElement> dialogControlFactory);
    void RegisterStaticHelpItem(string menuItemTitle, string helpFileName);
  }
}

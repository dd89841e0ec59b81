/*
 * Chooses the application-resource DataTemplate for a menu bar command button by its command's
 * Key. Two keys get special templates, and everything else uses Sidexis_MenuBarItem.
 */
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Tools.Commands.Contracts;

namespace Evvovik.Presentation.Sidexis3GApp.Converter
{
    public class CommandButtonTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var viewModel = item as CommandViewModel;
            if (viewModel == null)
            {
                // Items that are not a CommandViewModel, or whose command is not an
                // IFenterixCommand, get no template from this selector.
                return null;
            }

            var command = viewModel.Command as IFenterixCommand;
            if (command == null)
            {
                return null;
            }

            DataTemplate dataTemplate = null;

            if(command.Key == "Sidexis3GWindowModeToggle")
            {
                dataTemplate = Application.Current.TryFindResource("Sidexis_ToggleWindowsStyleMenuBarItem") as DataTemplate;
            }

            if(command.Key == "HelpChoice")
            {
                dataTemplate = Application.Current.TryFindResource("Sidexis_HelpMenuBarItem") as DataTemplate;
            }

            // This fallback also covers a special key whose resource is not found. The result is
            // still null if Sidexis_MenuBarItem is absent too.
            if (dataTemplate == null)
            {
                dataTemplate = Application.Current.TryFindResource("Sidexis_MenuBarItem") as DataTemplate;
            }

            return dataTemplate;
        }
    }
}

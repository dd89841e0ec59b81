/*
 * Declares two shared routed commands owned by DynamicWorkspaceCommands, one for changing the
 * media view and one for selecting communication partners.
 */
using System.Windows;
using System.Windows.Input;

namespace Evvovik.Sidexis.Presentation.Common.MediaWorkspace
{
    public class DynamicWorkspaceCommands
    {
        public static readonly RoutedCommand ChangeMediaViewCommand = new RoutedCommand("ChangeMediaViewCommand", typeof(DynamicWorkspaceCommands));

        public static readonly RoutedCommand SelectCommunicationPartnersCommand = new RoutedCommand("SelectCommunicationPartnersCommand", typeof (DynamicWorkspaceCommands));
    }
}

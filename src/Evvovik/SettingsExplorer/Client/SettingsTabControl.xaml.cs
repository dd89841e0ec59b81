/*
 * Code-behind for the settings explorer view. It binds to its view model and gets a fresh Guid per
 * instance, which the controller uses as the content id to register and unregister the view's F1
 * help command.
 */
using System.Windows.Controls;
namespace Evvovik.SettingsExplorer.Client
{
    using System;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls.Primitives;
    using VelnoLin.Shell.Contracts.Help;

    public partial class SettingsExplorerView : UserControl, ISupportsHelp
    {
        private readonly Guid _id;

        public SettingsExplorerView(SettingsExplorerViewModel viewModel)
        {
            DataContext = viewModel;
            this._id = Guid.NewGuid();
            ViewModel = viewModel;
            InitializeComponent();
        }

        public Guid GetContentId()
        {
            return _id;
        }

        public SettingsExplorerViewModel ViewModel { get; private set; }
    }
}

#region Namespaces

using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Tools;
using System.IO;
using System.Diagnostics;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
#endregion


//C# Wrapper shown here is needed because the MessageBox has RTF support
namespace Evvovik.Presentation.Sidexis3GApp.ConfirmMessage
{
    public partial class ConfirmInfoMessageView : UserControl
    {
        #region fields
        private readonly ConfirmInfoMessageViewModel _viewModel;
        #endregion

        #region ctors

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfirmInfoMessageView" />class.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public ConfirmInfoMessageView(ConfirmInfoMessageViewModel viewModel)
        {
            // The view model is stored because the Loaded handler reads Message after
            // construction; DataContext is set before InitializeComponent so bindings resolve on
            // first load.
            _viewModel = viewModel;
            DataContext = viewModel;
            InitializeComponent();
        }
        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Only clicks from a Hyperlink are handled; its NavigateUri is opened with the default
            // shell handler, and a null NavigateUri throws.
            Hyperlink link = e.OriginalSource as Hyperlink;
            if (link != null)
                Process.Start(link.NavigateUri.ToString());
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Text starting with an RTF header is loaded into the rich text box; anything else is
            // shown as plain text. A null Message throws here.
            if (_viewModel.Message.StartsWith(@"{\\rft") || _viewModel.Message.StartsWith(@"{\rtf"))
            {
                // ASCII encoding is used for RTF bytes, so characters outside ASCII must already
                // be escaped in the RTF.
                using (var stream = new MemoryStream(ASCIIEncoding.ASCII.GetBytes(_viewModel.Message)))
                {
                    // Loading into the selection replaces the document's empty content; Bodytext
                    // is then collapsed so only one of the two overlapping row-1 controls is
                    // visible.
                    RichText.Selection.Load(stream, DataFormats.Rtf);
                }
                Bodytext.Visibility = Visibility.Collapsed;
            }
            else
            {
                RichText.Visibility = Visibility.Collapsed;
                Bodytext.Visibility = Visibility.Visible;
                Bodytext.Text = _viewModel.Message;
            }
        }
        #endregion
    }

    /// <summary>
    /// Class to encapsulate a message to show
    /// </summary>
    public class ConfirmInfoMessageViewModel
    {
        /// <summary>
        /// Gets the title of the message.
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Gets the message.
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Gets the confirm command.
        /// </summary>
        public IFenterixUICommand ConfirmCommand { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfirmInfoMessageViewModel" /> class.
        /// </summary>
        /// <param name="message">The message to show.</param>
        /// <param name="onConfirm">Action on Confirm</param>
        /// <param name="title">The optional title of the message.</param>
        public ConfirmInfoMessageViewModel(string message, Action onConfirm, string title = null)
        {
            Message = message;
            // Without a title the product name is shown as the caption.
            Title = title ?? ApplicationInfo.Product;
            ConfirmCommand = new FenterixUICommand(onConfirm);
        }
    }
}

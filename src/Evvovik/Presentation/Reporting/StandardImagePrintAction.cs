using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using Evvovik.Reporting.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;

namespace Evvovik.Presentation.Reporting
{
    /// <summary>
    /// Represents the standard option for printing a <see cref="IMediaFrameModel"/> source.
    /// </summary>
    public class StandardImagePrintAction : IPrintAction
    {
        /// <summary>
        /// Receives the image frame to print.
        /// </summary>
        private readonly IPrintWorkflow _printWorkflow;

        /// <summary>
        /// Initializes a new instance of the <see cref="StandardImagePrintAction"/> class.
        /// </summary>
        /// <param name="printWorkflow">The printing workflow descriptor.</param>
        public StandardImagePrintAction(IPrintWorkflow printWorkflow)
        {
            _printWorkflow = printWorkflow;
            // Localized menu text.
            DisplayName = Resources.PrintAction_StandardPrinter_Image;
            // Pack URI into the library, which must hold the icon under this path for it to
            // load.
            Icon = "pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconSinglePrint.png";
        }

        /// <inheritdoc />
        public string DisplayName { get; private set; }

        /// <inheritdoc />
        public string Tooltip { get; private set; }

        /// <inheritdoc />
        public string Icon { get; private set; }

        /// <inheritdoc />
        public Type SupportedType => typeof(IMediaFrameModel);

        /// <inheritdoc />
        public bool CanExecute(object toPrint)
        {
            // Always enabled. PrintWidgetViewModel already filters actions by SupportedType and
            // disables them when the context is null.
            return true;
        }

        /// <inheritdoc />
        public void Execute(object toPrint)
        {
            // Passes the object unchanged. Checking its type is left to the workflow.
            _printWorkflow.Start(toPrint);
        }
    }
}

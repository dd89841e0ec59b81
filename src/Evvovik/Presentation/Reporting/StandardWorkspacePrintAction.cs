using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using Evvovik.Reporting.Resources.Properties;

namespace Evvovik.Presentation.Reporting
{
    /// <summary>
    /// Represents the standard option for printing a <see cref="IMediaWorkspaceModel"/> source.
    /// </summary>
    public class StandardWorkspacePrintAction : IPrintAction
    {
        /// <summary>
        /// Receives the workspace to print.
        /// </summary>
        private readonly IPrintWorkflow _printWorkflow;

        /// <summary>
        /// Initializes a new instance of the <see cref="StandardWorkspacePrintAction"/> class.
        /// </summary>
        /// <param name="printWorkflow">The printing workflow descriptor.</param>
        public StandardWorkspacePrintAction(IPrintWorkflow printWorkflow)
        {
            _printWorkflow = printWorkflow;
            // Localized menu text.
            DisplayName = Resources.PrintAction_StandardPrinter_Workspace;
            // Pack URI into the library, which must hold the icon under this path for it to
            // load.
            Icon = "pack://application:,,,/Fenterix;component/Evvovik.Sidexis.Common.Resources/Resources/IconMultiplePrint.png";
        }

        /// <inheritdoc />
        public string DisplayName { get; private set; }

        /// <inheritdoc />
        public string Tooltip { get; private set; }

        /// <inheritdoc />
        public string Icon { get; private set; }

        /// <inheritdoc />
        public Type SupportedType => typeof(IMediaWorkspaceModel);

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

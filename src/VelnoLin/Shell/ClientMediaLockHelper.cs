/*
 * Supplies the client-side answers to two hooks left open by MediaLockHelperBase: whether to go
 * ahead with a forced lock, and what to do when forcing fails. The force question goes to the user
 * as an options dialog with two choices, and a failed force is reported by publishing a confirm
 * message on the event aggregator. When the base calls either hook is decided in
 * MediaLockHelperBase.
 */
using System.Linq;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.Hierarchical;
using VelnoLin.Business.MediaManagement.Locking;
using VelnoLin.Resources.Properties;
using VelnoLin.Services.LockingService.Contracts.Client;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Shell.Resources.Properties;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;

namespace VelnoLin.Shell
{
    public class ClientMediaLockHelper
        : MediaLockHelperBase
    {
        private readonly IDialogService dialogService;
        private readonly IFenterixEventAggregator eventAggregator;

        public ClientMediaLockHelper(
            ILockManager lockManager,
            IDialogService dialogService,
            IFenterixEventAggregator eventAggregator,
            ILoggerService loggerService,
            IMediaSummaryGateway mediaSummaryGateway,
            IMediaSummaryTreeBuilder mediaSummaryTreeBuilder
        )
            : base(lockManager, loggerService, mediaSummaryGateway, mediaSummaryTreeBuilder)
        {
            this.dialogService = dialogService;
            this.eventAggregator = eventAggregator;
        }

        protected override bool LockMediaOverride()
        {
            // The force option is kept in a local so the choice returned by the dialog can be
            // compared against this same instance.
            var forceLockOption = new Option(BasicResources.MediaForceLockOption);

            var result = dialogService.ShowOptionsDialog(
                new OptionsDialogData(
                    ApplicationInfo.Product,
                    BasicResources.MediaLockDialogDescription,
                    new[]
                    {
                        forceLockOption,
                        new Option(BasicResources.MediaAbortLockOption)
                    }
                        .ToList()));

            // True only when the user picked the force-lock option; choosing abort, or any other
            // result the dialog returns, gives false.
            return result == forceLockOption;
        }

        protected override void OnForceLockoutFailed()
        {
            // Publishes a confirm message carrying the locked-media notification text, with null
            // passed as the second argument.
            eventAggregator.GetEvent<ConfirmMessageEvent>()
                .Publish(new ConfirmMessage(WidgetResources.LockHelper_MediaIsLockedNotification, null));
        }
    }
}

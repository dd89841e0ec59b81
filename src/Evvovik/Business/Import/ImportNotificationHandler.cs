/*
 * Passes each import-finished notification to the callbacks registered through
 * RegisterForImportFinished, in ascending order. For acquisitions started on this machine, it also
 * publishes an exposure-created event for each billing-relevant media. The constructor subscribes
 * to the notification client, so notifications are handled from the moment the object is built.
 * The registration list is the only shared state, and every access to it takes a lock.
 */
using VelnoLin.Api.NotificationService.V1;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using static Evvovik.Sidexis.Business.Common.Contracts.CommonEvents;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.Business.Import
{
    public class ImportNotificationHandler : IImportFinishedRegistrar
    {
        private readonly ILogger _logger;
        private readonly List<Tuple<RegistrationOrder, Action<ImportInfo>>> _registrations = new List<Tuple<RegistrationOrder, Action<ImportInfo>>>();

        public ImportNotificationHandler(ILoggerService loggerService, IFenterixEventAggregator eventAggregator, INotificationClient notificationClient, IMediaManager mediaManager)
        {
            _logger = loggerService.GetLogger(GetType());

            notificationClient.RegisterFor<ImportFinishedNotification>(
                notification => HandleImportFinishedNotification(eventAggregator, notificationClient, mediaManager, notification));
        }

        private void HandleImportFinishedNotification(IFenterixEventAggregator eventAggregator, INotificationClient notificationClient, IMediaManager mediaManager, ImportFinishedNotification n)
        {
            _logger.Debug($"Received {nameof(ImportFinishedNotification)}: {n}");

            // The first two flags compare the notification's origin with this machine and this
            // client, so callbacks can tell local imports from those of other stations.
            var importInfo = new ImportInfo(n.RequestingStation == Environment.MachineName, n.ClientGuid == notificationClient.ClientGuid, n.WasBackgroundImport, n.MediaInfos);


            List<Tuple<RegistrationOrder, Action<ImportInfo>>> v;
            lock (_registrations)
            {
                // Callbacks run on a sorted copy taken under the lock, so they can register or
                // dispose registrations without deadlocking or changing the list mid-loop; OrderBy
                // is stable, so equal orders run in registration order.
                v = _registrations.OrderBy(it => it.Item1).ToList();
            }

            foreach (var action in v)
            {
                action.Item2(importInfo);
            }

            // Any other notification type, or one requested by another station, ends here after
            // the callbacks.
            if (!(n is AcquisitionFinishedNotification acquisitionFinished) || n.RequestingStation != Environment.MachineName)
                return;

            foreach (var billingRelevantMedia in acquisitionFinished.BillingRelevantMediaInfos.Select(mediaManager.GetMediaModel<IMediaBaseModel>).ToList())
                eventAggregator.GetEvent<ExposureCreatedEvent>().Publish(billingRelevantMedia);
        }

        public IDisposable RegisterForImportFinished(Action<ImportInfo> onImportFinished, RegistrationOrder order)
        {
            var registration = Tuple.Create(order, onImportFinished);
            lock (_registrations)
            {
                _registrations.Add(registration);
            }

            // Disposing removes this tuple from the list, but a snapshot already being run still
            // calls it once.
            return new DisposableHandle(() =>
            {
                lock (_registrations)
                {
                    _registrations.Remove(registration);
                }
            });
        }
    }
}

/*
 * Manages URL reservations through UriHandler for each UrlReservationInfo in a request.
 * RecreateUrlReservations validates the request, removes any reservations that already exist for
 * the listed URLs, and then adds each URL for its user. DeleteUrlReservations validates the
 * request and removes each reservation, and it treats a missing one as an error. UriHandler
 * reports problems through an out error string, which each step turns into a
 * ProvisioningException. Cancellation is checked per item, so a cancelled or failed run can leave
 * earlier items processed and later ones untouched.
 */
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.Advanced.UriManagement;
using System.Collections.Generic;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Operations
{
    public abstract class UrlReservationOperations
    {
        public static void RecreateUrlReservations(IUrlReservation urlReservation, CancellationToken cancellationToken)
        {
            UrlReservationValidation.Assert(urlReservation);
            // The delete pass must run before the add pass, because adding throws whenever a
            // reservation for the URL still exists.
            DoDeleteExistingUrlReservations(urlReservation.UrlReservationInfos, cancellationToken);
            DoAddUrlReservationToAccount(urlReservation, cancellationToken);
        }

        private static void DoDeleteExistingUrlReservations(IEnumerable<UrlReservationInfo> urlReservationInfos, CancellationToken cancellationToken)
        {
            string errorMessage = null;

            foreach (var urlReservationInfo in urlReservationInfos)
            {
                cancellationToken.ThrowIfCancellationRequested();

                // A URL with no reservation is simply skipped, unless the existence check itself
                // returned an error message.
                if (!UriHandler.ExistUrlReservation(urlReservationInfo.Url, out errorMessage))
                {
                    if (!string.IsNullOrEmpty(errorMessage))
                        throw new ProvisioningException(errorMessage);

                    continue;
                }

                cancellationToken.ThrowIfCancellationRequested();

                // The URL is checked again for cancellation after the existence query, so no
                // delete starts once cancellation has been requested.
                UriHandler.DeleteUrlReservations(urlReservationInfo.Url, out errorMessage);
                if (!string.IsNullOrEmpty(errorMessage))
                    throw new ProvisioningException(errorMessage);
            }
        }

        public static void DeleteUrlReservations(IUrlReservation urlReservation, CancellationToken cancellationToken)
        {
            UrlReservationValidation.Assert(urlReservation);
            DoDeleteUrlReservations(urlReservation.UrlReservationInfos, cancellationToken);
        }

        private static void DoAddUrlReservationToAccount(object urlReservation, CancellationToken cancellationToken)
        {
            foreach (var urlReservationInfo in ((IUrlReservation) urlReservation).UrlReservationInfos)
            {
                cancellationToken.ThrowIfCancellationRequested();

                DoAddUrlReservationToAccount(urlReservationInfo);
            }
        }

        private static void DoAddUrlReservationToAccount(object urlReservationInfo)
        {
            string errorMessage = null;

            // An existing reservation counts as a failure here. The exception carries whatever
            // message the check returned, which may be empty.
            if (UriHandler.ExistUrlReservation(((UrlReservationInfo) urlReservationInfo).Url, out errorMessage))
                throw new ProvisioningException(errorMessage);

            // The reservation is granted to the User given in the same UrlReservationInfo, and any
            // returned error stops the remaining items.
            UriHandler.AddUrlReservationToAccount(((UrlReservationInfo) urlReservationInfo).User,
                ((UrlReservationInfo) urlReservationInfo).Url, out errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
                throw new ProvisioningException(errorMessage);
        }

        private static void DoDeleteUrlReservations(IEnumerable<UrlReservationInfo> urlReservationInfos,
            CancellationToken cancellationToken)
        {
            foreach (var urlReservationInfo in urlReservationInfos)
            {
                cancellationToken.ThrowIfCancellationRequested();

                DoDeleteUrlReservation(urlReservationInfo);
            }
        }

        private static void DoDeleteUrlReservation(object urlReservationInfo)
        {
            string errorMessage = null;

            // Unlike the recreate path, a missing reservation fails the whole delete. A check that
            // both fails and returns false also ends here.
            if (!UriHandler.ExistUrlReservation(((UrlReservationInfo) urlReservationInfo).Url, out errorMessage))
                throw new ProvisioningException(errorMessage);

            // This is reached only when the reservation exists, and a non-empty message still
            // stops the run before anything is deleted.
            if (!string.IsNullOrEmpty(errorMessage))
                throw new ProvisioningException(errorMessage);

            UriHandler.DeleteUrlReservations(((UrlReservationInfo) urlReservationInfo).Url, out errorMessage);
            if (!string.IsNullOrEmpty(errorMessage))
                throw new ProvisioningException(errorMessage);
        }
    }
}

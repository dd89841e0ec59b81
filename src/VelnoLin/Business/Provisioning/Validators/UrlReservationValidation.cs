using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Infrastructure.Core.Assertions;
using System;
using System.Linq;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class UrlReservationValidation
    {
        /// <summary>
        /// Validates the AddUrlReservations request to ensure all required values are present.
        /// </summary>
        /// <param name="request"></param>
        public static void Assert(this IUrlReservation request)
        {
            // A null request must fail here, before UrlReservationInfos is read and enumerated.
            Assertion.NotNull(request, () => request);

            // An empty list is rejected with ArgumentException rather than passing as a no-op;
            // every entry in a non-empty list is checked.
            if (request.UrlReservationInfos.Any())
            {
                // Checking stops at the first invalid entry, so later entries are never checked.
                foreach (var info in request.UrlReservationInfos)
                    info.Assert();
            }
            else
                throw new ArgumentException(nameof(request.UrlReservationInfos));
        }

        /// <summary>
        /// Validates the URL reservation information object to ensure all required values are present.
        /// </summary>
        /// <param name="info"></param>
        public static void Assert(this UrlReservationInfo info)
        {
            Assertion.NotNull(info, () => info);
            // A blank or whitespace-only Url fails, but User is only checked for null.
            Assertion.NotNullOrWhiteSpace(info.Url, () => info.Url);
            Assertion.NotNull(info.User, () => info.User);
        }
    }
}

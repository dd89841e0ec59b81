/*
 * Deletes URL reservations for the request's URL when one exists and returns the handler's error
 * text, which is empty or null when no error was reported.
 */
namespace VelnoLin.Business.Provisioning.Helper
{
    using VelnoLin.Business.Provisioning.ProvisioningSteps;
    using VelnoLin.Infrastructure.Advanced.UriManagement;
    using VelnoLin.Services.Core;

    public class UrlReservationsHelper
    {
        public static string DeleteUrlReservations(UrlReservationRequest request)
        {
            // remove all existing URL reservations matching settings

            if (UriHandler.ExistUrlReservation(request.Url, out var ciPlusErrorMessage))
            {
                if (!string.IsNullOrEmpty(ciPlusErrorMessage))
                {
                    return ciPlusErrorMessage;
                }

                UriHandler.DeleteUrlReservations(request.Url, out ciPlusErrorMessage);
            }

            // When no reservation exists, this is whatever message the existence check set.
            return ciPlusErrorMessage;
        }
    }
}

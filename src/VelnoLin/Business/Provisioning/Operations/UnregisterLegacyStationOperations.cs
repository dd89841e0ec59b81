/*
 * Deletes a station from the legacy SQL Server database once the request passes validation. The
 * request's master flag picks the call: a master station is deleted by descriptor alone, and a
 * client station is deleted by descriptor and station name. Any exception from the data provider
 * is caught and turned into a message, and the public method rethrows that message as a
 * ProvisioningException behind a fixed prefix.
 */
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using System;
using System.Threading;
using VelnoLin.Business.Provisioning.Contracts;

namespace VelnoLin.Business.Provisioning.Operations
{
    public class UnregisterLegacyStationOperations
    {
        public static void UnregisterLegacyStation(IUnregisterLegacyStation request, CancellationToken cancellationToken)
        {
            string errorMessage;

            UnregisterLegacyStationValidation.Assert(request);
            cancellationToken.ThrowIfCancellationRequested();

            // DeleteStation does not let provider exceptions escape. An empty message means
            // success, so only a non-empty one reaches the throw below.
            DeleteStation(request, out errorMessage);
            if (string.IsNullOrEmpty(errorMessage))
                return;

            throw new ProvisioningException("Deleting station in legacy database failed. " + errorMessage);
        }

        private static void DeleteStation(object request, out string errorMessage)
        {
            errorMessage = string.Empty;

            try
            {
                var databaseInstance = new SqlServerLegacyDataProvider();
                // The master branch passes only DatabaseDescriptor and never reads StationName,
                // while the client branch needs both values.
                if (((IUnregisterLegacyStation) request).IsMasterStation)
                {
                    databaseInstance.DeleteMasterStation(((IUnregisterLegacyStation) request).DatabaseDescriptor);
                    return;
                }

                databaseInstance.DeleteClientStation(((IUnregisterLegacyStation) request).DatabaseDescriptor,
                    ((IUnregisterLegacyStation) request).StationName);
            }
            catch (Exception ex)
            {
                // The message names the station kind and StationName. StationName is included even
                // for a master station, where the delete itself did not use it.
                errorMessage = ex.ToLogMessage("Error on deleting {0} station {1} in legacy database.",
                    ((IUnregisterLegacyStation) request).IsMasterStation ? "master" : "client",
                    ((IUnregisterLegacyStation) request).StationName);
            }
        }
    }
}

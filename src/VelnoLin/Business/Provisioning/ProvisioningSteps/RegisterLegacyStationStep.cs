/*
 * Registers a station in a legacy SQL Server database as one job step. Execute casts the generic
 * request, runs RegisterLegacyStation and turns any exception into an error response.
 * RegisterLegacyStation validates the request and checks cancellation. It then confirms that the
 * database descriptor points at the expected instance, and inserts either a client or a master
 * station depending on MasterDataPath. The insert helpers catch their own exceptions and hand back
 * a message through an out parameter, which the caller rethrows as a ProvisioningException.
 */
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.JobEngine;
using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;
using VelnoLin.Business.Provisioning.Operations;
using VelnoLin.Business.Provisioning.Requests;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.Core;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using VelnoLin.Infrastructure.DatabaseManagement;

namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    [ExcludeFromCodeCoverage]
    public class RegisterLegacyStationStep : IActionStep
    {
        public Response Execute(IActionRequest inputRequest)
        {
            RegisterLegacyStationRequest? request = null;
            Response? response = null;

            // Failures from the cast, validation, instance check or insert all land in the catch;
            // if the cast fails, request is still null when the error response is built.
            try
            {
                request = inputRequest.CastTo<RegisterLegacyStationRequest>();

                RegisterLegacyStation(request, CancellationToken.None);
                // The success response is built only after registration returns, so a thrown
                // exception never yields a success response.
                response = new Response { Succeeded = true }.AppendInfo(request);}
            catch (Exception e)
                {response = Response.CreateErrorResponse(e, request, "Error on registering station in legacy database.");}

            return response;
        }


        /*************************
        *  Internal Operations  *
        *************************/


        public static void RegisterLegacyStation(IRegisterLegacyStation request, CancellationToken cancellationToken )
        {
            RegisterLegacyStationValidation.Assert(request);

            // Execute passes CancellationToken.None, so this check and the later one only take
            // effect for callers that pass a real token.
            cancellationToken.ThrowIfCancellationRequested();

            var databaseManagement = new SqlServerDatabaseManagement();

            // Either failure here throws before any data provider is created, so nothing is
            // written to the legacy database.
            TryCheckForIsExpectedInstance(request, databaseManagement);

            cancellationToken.ThrowIfCancellationRequested();

            var dataProvider = new SqlServerLegacyDataProvider();

            string errorMessage;

            // A null, empty or whitespace-only MasterDataPath such as "  " selects a client
            // station; any other value registers a master station with both paths.
            if (string.IsNullOrWhiteSpace(request.MasterDataPath))
                InsertClientStation(dataProvider, request.DatabaseDescriptor, request.StationName, request.DataPath, out errorMessage);
            else
                InsertMasterStation(dataProvider, request.DatabaseDescriptor, request.StationName, request.DataPath, request.MasterDataPath, out errorMessage);

            // The helpers signal failure by a non-blank message instead of throwing, and that
            // message is appended to the exception text here.
            if (!string.IsNullOrWhiteSpace(errorMessage))
                throw new ProvisioningException("Registering station in legacy database failed. " + errorMessage);
        }

        private static void TryCheckForIsExpectedInstance(IRegisterLegacyStation request, object databaseManagement)
        {
            // The third tuple element is discarded.
            var (isExpectedInstance, expectedInstance, _, currentMachine, currentInstance) = request.DatabaseDescriptor.CheckForIsExpectedInstance((IDatabaseManagement)databaseManagement, out var errorMessage);

            // The error message is checked before isExpectedInstance, so a failed lookup is
            // reported as a lookup error rather than as an instance mismatch.
            if (!string.IsNullOrWhiteSpace(errorMessage))
                throw new ProvisioningException("Register legacy station failed. Checking whether is " +
                                                $"expected instance '{request.DatabaseDescriptor}' failed. {errorMessage}");

            if (!isExpectedInstance)
                throw new ProvisioningException(
                    "Register legacy station failed. " +
                    $"The specified database descriptor '{request.DatabaseDescriptor}' points on the '{currentMachine}\\{currentInstance}' instance. " +
                    $"Expected instance '{currentMachine}\\{expectedInstance}'.");
        }

        /// <summary>
        /// The arguments arrive as object and are cast inside the try, so a wrong runtime type
        /// becomes an error message instead of an escaping exception.
        /// </summary>
        private static void InsertClientStation(object dataProvider, object databaseDescriptor, object stationName, object pdataPath, out string errorMessage)
        {
            // The empty default tells the caller's IsNullOrWhiteSpace check that the insert
            // succeeded.
            errorMessage = string.Empty;

            try
            {
                ((SqlServerLegacyDataProvider)dataProvider).InsertOrUpdateClientStation((DatabaseDescriptor)databaseDescriptor, (string)stationName, (string)pdataPath);
            }
            catch (Exception e)
            {
                errorMessage = e.ToLogMessage("Error on inserting client station in legacy database.");;
            }
        }

        private static void InsertMasterStation(object dataProvider, object databaseDescriptor, object stationName, object dataPath, object masterDataPath, out string errorMessage)
        {
            errorMessage = string.Empty;

            // masterDataPath is passed to the provider before dataPath, which is the reverse of
            // this method's own parameter order.
            try
            {
                ((SqlServerLegacyDataProvider)dataProvider).InsertOrUpdateMasterStation((DatabaseDescriptor)databaseDescriptor, (string)stationName, (string)masterDataPath, (string)dataPath);
            }
            catch (Exception e)
            {
                errorMessage = e.ToLogMessage("Error on inserting master station in legacy database.");;
            }
        }
    }
}

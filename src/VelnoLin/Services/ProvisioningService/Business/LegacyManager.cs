/*
 * Reads, registers and removes station entries in a legacy SQL Server database, creating a new
 * SqlServerLegacyDataProvider for each operation. Three of the public methods catch every
 * exception and return it as a failed Response, so their callers get a result object instead of an
 * exception. Registration first checks that the descriptor points at the expected server instance,
 * then writes a master or a client station depending on whether a master data path is given.
 * Private helpers rethrow provider errors as ProvisioningException with a log message, and the
 * public catch turns those into the error response.
 */
using System;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.Core;
using VelnoLin.Services.ProvisioningService.Contracts;

namespace VelnoLin.Services.ProvisioningService.Business
{
	/// <summary>
	/// Has only static members; being abstract, it cannot be instantiated and is used through the
	/// type name.
	/// </summary>
	public abstract class LegacyManager
	{
        public static Response<LegacyDataDescriptor> GetLegacyData(DatabaseDescriptor databaseDescriptor)
		{
			try
			{
                var dataProvider = new SqlServerLegacyDataProvider();
                // Both values are read from the same descriptor; if either read throws, the caller
                // gets only the error response, never a partly filled descriptor.
                var resultData = new LegacyDataDescriptor()
				{
					MasterDataPath = dataProvider.GetMasterDataPath(databaseDescriptor),
					MasterStation = dataProvider.GetMasterStation(databaseDescriptor)
				};

                return new Response<LegacyDataDescriptor>()
				{
					Succeeded = true,
					Result = resultData
				};
			}
			catch (Exception e)
			{
                return Response<LegacyDataDescriptor>.CreateErrorResponse(e, "Error on getting legacy data.");
			}
		}

        /// <summary>
        /// Unlike the other public methods this one has no try/catch, so config or validation
        /// failures propagate to the caller.
        /// </summary>
        public static DatabaseDescriptor RetrieveLegacyDatabaseDescriptor(string configFilePath)
		{
			var legacyDatabaseDescriptor = DatabaseDescriptorManager.Instance.GetFromConfig(configFilePath);
			// The database name from the config is always replaced by this fixed name, and Assert
			// runs afterwards so validation sees the final descriptor.
			legacyDatabaseDescriptor.Database = "PDATA_SQLEXPRESS";
			legacyDatabaseDescriptor.Assert();
			return legacyDatabaseDescriptor;
		}

        public static Response RegisterLegacyStation(DatabaseDescriptor databaseDescriptor, RegisterLegacyStationRequest request)
		{
            Response response;
            try
            {
                // Validation sits inside the try, so an invalid descriptor or request becomes a
                // failed Response rather than an exception.
                databaseDescriptor.Assert();
                request.Assert();

                DoRegisterLegacyStation(databaseDescriptor, request.StationName, request.DataPath, request.MasterDataPath);
                response = new Response()
                {
                    Succeeded = true
                };
            }
            catch (Exception e)
            {
                response = Response.CreateErrorResponse(e, "Error on register legacy station.");
            }

            return response;
        }

        public static Response UnregisterLegacyStation(DatabaseDescriptor databaseDescriptor, UnregisterLegacyStationRequest request)
        {
            Response response;
            try
            {
                databaseDescriptor.Assert();
                request.Assert();

                DeleteStation(databaseDescriptor, request.IsMasterStation, request.StationName);
                response = new Response()
                {
                    Succeeded = true
                };
            }
            catch (Exception e)
            {
                response = Response.CreateErrorResponse(e, "Error on unregister legacy station.");
            }

            return response;
        }

        private static void DoRegisterLegacyStation(DatabaseDescriptor legacyDatabaseDescriptor, string stationName, string dataPath, string masterDataPath)
        {
            // The instance check runs before the provider is created, so a descriptor pointing at
            // the wrong instance causes no write.
            TryCheckForIsExpectedInstance(new SqlServerDatabaseManagement(), legacyDatabaseDescriptor);

            var legacyDataProvider = new SqlServerLegacyDataProvider();

            // Whitespace counts as absent: a master data path of "   " registers the station as a
            // client.
            if (!string.IsNullOrWhiteSpace(masterDataPath))
            {
                InsertOrUpdateMasterStation(legacyDataProvider, legacyDatabaseDescriptor, stationName, dataPath, masterDataPath);
            }
            else
            {
                InsertOrUpdateClientStation(legacyDataProvider, legacyDatabaseDescriptor, stationName, dataPath);
            }
        }

        private static void TryCheckForIsExpectedInstance(IDatabaseManagement databaseManagement, DatabaseDescriptor databaseDescriptor)
        {
            (var isExpectedInstance, var expectedInstanceName, _, var serverName, var actualInstanceName) = databaseDescriptor.CheckForIsExpectedInstance(databaseManagement, out string message);

            if (!string.IsNullOrWhiteSpace(message))
            {
                throw new ProvisioningException($"Register legacy station failed. " +
                    $"Checking whether is expected instance '{databaseDescriptor}' failed. {message}");
            }

            if (isExpectedInstance)
            {
                return;
            }

            // Both instance names are shown with the same server name, so the message highlights
            // only the instance difference.
            throw new ProvisioningException($"Register legacy station failed. " +
                $"The specified database descriptor '{databaseDescriptor}' points on the '{serverName}\\{actualInstanceName}' instance. " +
                $"Expected instance '{serverName}\\{expectedInstanceName}'.");
        }

        private static void InsertOrUpdateClientStation(SqlServerLegacyDataProvider dataProvider, DatabaseDescriptor databaseDescriptor, string stationName, string pdataPath)
		{
			try
			{
				dataProvider.InsertOrUpdateClientStation(databaseDescriptor, stationName, pdataPath);
			}
			catch (Exception e)
			{
				throw new ProvisioningException(e.ToLogMessage($"Error on inserting client station in legacy database."), e);
			}
		}

		private static void InsertOrUpdateMasterStation(SqlServerLegacyDataProvider dataProvider, DatabaseDescriptor databaseDescriptor, string stationName, string dataPath, string masterDataPath)
		{
			try
			{
				// The provider takes the master data path before the data path, the reverse of
				// this method's parameter order.
				dataProvider.InsertOrUpdateMasterStation(databaseDescriptor, stationName, masterDataPath, dataPath);
			}
			catch (Exception e)
			{
				throw new ProvisioningException(e.ToLogMessage($"Error on inserting master station in legacy database."), e);
			}
		}

        private static void DeleteStation(DatabaseDescriptor databaseDescriptor, bool isMasterStation, string stationName)
        {
            try
            {
                var legacyDataProvider = new SqlServerLegacyDataProvider();

                if (isMasterStation)
                {
                    // Deleting a master station passes only the descriptor; the station name is
                    // not used in this branch.
                    legacyDataProvider.DeleteMasterStation(databaseDescriptor);
                }
                else
                {
                    legacyDataProvider.DeleteClientStation(databaseDescriptor, stationName);
                }
            }
            catch (Exception e)
            {
                // The kind word and station name fill the {0} and {1} placeholders, giving for
                // example "deleting client station" followed by the request's name.
                throw new ProvisioningException(e.ToLogMessage("Error on deleting {0} station {1} in legacy database.", new object[] { isMasterStation ? "master" : "client", stationName }), e);
            }
        }
    }
}

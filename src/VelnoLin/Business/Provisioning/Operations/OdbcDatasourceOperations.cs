/*
 * Creates and deletes ODBC data sources for provisioning requests through an OdbcHandler, which
 * reports failure in an out error string rather than by throwing. Each method validates the
 * request and checks cancellation before any handler call, and turns any non-empty error string
 * into a ProvisioningException. Deletion checks existence first, so a missing data source yields
 * an informational note instead of an error.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Advanced.OdbcManagement;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Exceptions;

namespace VelnoLin.Business.Provisioning.Operations
{
    public abstract class OdbcDatasourceOperations
    {
        public static void CreateDataSource(IOdbcDatasource request, CancellationToken cancellationToken)
        {
            OdbcDatasourceValidation.Assert(request);
            // Cancellation is checked only here, so once handler calls begin they run to
            // completion.
            cancellationToken.ThrowIfCancellationRequested();

            OdbcHandler handler = new OdbcHandler();
            DatasourceIdentifier odbcDataSourceId = new DatasourceIdentifier(request.Name);
            // Besides the name, only Description, ServerUri and Database are copied from the
            // request.
            SqlServerDatasourceDescriptor targetDataSource = new SqlServerDatasourceDescriptor(odbcDataSourceId);
            targetDataSource.Description = request.Description;
            targetDataSource.ServerUri = request.ServerUri;
            targetDataSource.Database = request.Database;

            string errorMessage;
            handler.CreateDataSource(targetDataSource, out errorMessage);
            // Success means a null or empty message; any other text, even whitespace, aborts with
            // the handler's message appended.
            if (!String.IsNullOrEmpty(errorMessage))
            {
                throw new ProvisioningException("Cannot create ODBC data source. " + errorMessage);
            }
        }

        public static void DeleteDataSource(IOdbcDatasource request, out List<String> infoToAppend, CancellationToken cancellationToken)
        {
            // Assigned before any early return, so the caller gets an empty list after a real
            // deletion and one note when it is skipped.
            infoToAppend = new List<String>();

            OdbcDatasourceValidation.Assert(request);
            cancellationToken.ThrowIfCancellationRequested();

            OdbcHandler handler = new OdbcHandler();

            DatasourceIdentifier odbcDataSourceId = new DatasourceIdentifier(request.Name);

            String errorMessage;

            var exists = handler.DoesDataSourceExist(odbcDataSourceId, out errorMessage);
            if (!String.IsNullOrEmpty(errorMessage))
            {
                throw new ProvisioningException("Cannot check, whether the ODBC data source exists. " + errorMessage);
            }

            // A data source that is already gone makes a repeated delete a no-op rather than a
            // failure.
            if (!exists)
            {
                infoToAppend.Add("ODBC data source does not exist anymore. Skipping.");
                return;
            }

            handler.DeleteDataSource(odbcDataSourceId, out errorMessage);
            if (!String.IsNullOrEmpty(errorMessage))
            {
                throw new ProvisioningException("Cannot delete ODBC data source. " + errorMessage);
            }
        }
    }
}

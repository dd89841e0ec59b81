/*
 * Defines the provider-specific mapping for provisioning job rows: reading a ProvisioningJobItem
 * from a data record, and turning an item into parameter descriptors from which update and insert
 * statements are built.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// The new() constraint lets implementations create TParameter instances directly.
    /// </summary>
    internal interface IQueryHelper<TParameter> where TParameter : DbParameter, new()
    {
        ProvisioningJobItem GetProvisioningJobItemFrom(IDataRecord r);
        List<SqlParameterDescriptor> GetParameterDescriptorsFrom(ProvisioningJobItem item);
        void BuildUpdateJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out String statement, out List<TParameter> dbParameters);
        void BuildInsertJobItemQuery(IList<SqlParameterDescriptor> parameterDescriptors, out String statement, out List<TParameter> dbParameters);
    }
}

using System.Collections.Generic;
using System.Data;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using VelnoLin.Infrastructure.DatabaseManagement;
using VelnoLin.Infrastructure.DatabaseManagement.ProvisioningJob;
using VelnoLin.Infrastructure.DatabaseManagement.SqlBackupFiles;
using VelnoLin.Infrastructure.DatabaseManagement.SqlServer;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// Keys for entries in the settings store; the stored values must keep these exact strings, so
    /// renaming one orphans existing data.
    /// </summary>
    internal static class ConfigurationKeys
    {
        public const string CurrentDatabaseVersion = "currentversion";
        public const string MigrationStatus = "migrationstatus";
        public const string ProvisioningStatus = "provisioningstatus";
    }
}

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// Direction of a backup transfer between local and remote locations; Unknown is the default
    /// value of the enum.
    /// </summary>
    public enum DatabaseTransferScenario
    {
        Unknown,
        Local,
        LocalToRemote,
        RemoteToRemote,
        RemoteEquals,
        RemoteToLocal,

    }
}

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// Maps provisioning job records to and from database parameters, generic over the provider's
    /// parameter type so one contract serves several providers.
    /// </summary>
    internal interface IQueryHelper<TParameter, TDescriptor>
        where TParameter : System.Data.Common.DbParameter, new()
        where TDescriptor : IParameterDescriptor<TParameter>
    {
        /// <summary>
        /// Fills a <see cref="ProvisioningJobItem"/> by the given record.
        /// <para>
        /// Note this does not validate the incoming record.
        /// </para>
        /// <para>
        /// This method is not safe from searching an incorrect data record, invalide data record for this implementiation method
        /// could result in corrupt, or nonsensical data being returned. The data could still be useful for further development
        /// or troubleshooting. If this happens, please check the data source and compare to the code and you will likley find
        /// some kind of column matching issue.
        /// </para>
        /// </summary>
        ProvisioningJobItem GetProvisioningJobItemFrom(IDataRecord record);
        /// <summary>
        /// Converts public database changes to types that SQL can understand.
        /// </summary>
        List<TDescriptor> GetParameterDescriptorsFrom(ProvisioningJobItem item);
        /// <summary>
        /// Both builders take descriptors from GetParameterDescriptorsFrom and return the statement
        /// text plus matching parameters; the parameter list must be bound with the statement it
        /// came with.
        /// </summary>
        void BuildUpdateJobItemQuery(IList<TDescriptor> parameterDescriptors, out string statement, out List<TParameter> dbParameters);
        void BuildInsertJobItemQuery(IList<TDescriptor> parameterDescriptors, out string statement, out List<TParameter> dbParameters);
    }
}

namespace VelnoLin.Infrastructure.DatabaseManagement.ProvisioningJob
{
    internal enum ProvisioningTargetTypes
    {
        TargetTypeServer,
        TargetTypeClient
    }
}

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlBackupFiles
{
    /// <summary>
    /// UNKNOWN is the default value, so an unset field reads as unknown, not as a real file type.
    /// </summary>
    public enum SqlServerBackupFileType
    {
        UNKNOWN,
        TAPE,
        MSSQLBAK
    }
}

namespace VelnoLin.Infrastructure.DatabaseManagement.SqlServer
{
    /// <summary>
    /// None is the default and means the account was left unchanged.
    /// </summary>
    public enum SqlAccountModificationType
    {
        None,
        Created,
        Dropped,
        Recreated
    }
    /// <summary>
    /// Enum names are not the literal role names and must be mapped before use in SQL.
    /// </summary>
    public enum SqlServerDatabaseRoleNames
    {
        DbAccessAdmin,
        DbBackupOperator,
        DbDataReader,
        DbDataWriter,
        DbDDLAdmin,
        DbDenyDataReader,
        DbDenyDataWriter,
        DbOwner,
        DbSecurityAdmin
    }
}

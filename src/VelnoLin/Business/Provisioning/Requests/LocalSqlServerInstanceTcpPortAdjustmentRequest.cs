/*
 * Mutable request holding the SQL Server name, the instance, a TCP port and a restart timeout for
 * a port adjustment. Its log text comes from the ILocalSqlServerInstanceTcpPortAdjustment
 * extension overload.
 */
namespace VelnoLin.Business.Provisioning.Requests
{
    using VelnoLin.Business.Provisioning.Contracts;
    using VelnoLin.Business.Provisioning.Extensions;
    using VelnoLin.Services.Core;
    using VelnoLin.Business.Provisioning.JobEngine.ActionSteps;

    public class LocalSqlServerInstanceTcpPortAdjustmentRequest : IActionRequest, ILocalSqlServerInstanceTcpPortAdjustment
    {
        public string SqlServerName { get; set; }

        public string SqlServerInstanceName { get; set; }

        /// <summary>
        /// There is no range check here. A port left unset stays 0, and an unset timeout also stays
        /// 0.
        /// </summary>
        public int SqlServerTcpPort { get; set; }

        public int RestartSqlServerInstanceTimeoutInSeconds { get; set; }

        public string ToLogMessageInternal()
        {
            return LogMessageExtensions.ToLogMessageInternal((ILocalSqlServerInstanceTcpPortAdjustment)this);
        }
    }
}

/*
 * Holds defaults for query helper subclasses: the local machine name as the default service host,
 * read once per process, and a run of port numbers.
 */
using System;
using System.Data.SQLite;
using System.Data.SqlClient;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    internal class BaseQueryHelper
    {
        protected static readonly string defaultServiceHostName = Environment.MachineName;

        protected static string DefaultServiceHostName => defaultServiceHostName;

        /// <summary>
        /// Six consecutive ports, 42927 through 42932, one for each named constant.
        /// </summary>
        protected const int DefaultServicePort = 42927;
        protected const int DefaultServiceSslPort = 42928;
        protected const int DefaultAppServiceUriSslPort = 42929;
        protected const int DefaultSecuredDataServicesPort = 42930;
        protected const int DefaultHighSecuredAppServicesPort = 42931;
        protected const int DefaultRabbitMqServicePort = 42932;
    }
}

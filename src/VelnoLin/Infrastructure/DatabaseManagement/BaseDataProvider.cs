using System.Data.SqlClient;
using System.Data.SqlServerCe;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// Base data provider.
    /// </summary>
    internal class BaseDataProvider
    {
        /// <summary>
        /// Target Type Server
        /// </summary>
        protected const int TargetTypeServer = 0;

        /// <summary>
        /// Target Type Client
        /// </summary>
        protected const int TargetTypeClient = 1;
    }
}

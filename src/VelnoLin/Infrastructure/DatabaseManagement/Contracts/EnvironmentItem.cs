/*
 * Plain data holder for a database version text and two integer status codes.
 */
using System.Linq.Expressions;

namespace VelnoLin.Infrastructure.DatabaseManagement.Contracts
{
    public class EnvironmentItem
    {
        public string DatabaseVersion { get; set; }

        public int ProvisioningStatus { get; set; }

        public int MigrationStatus { get; set; }
    }
}

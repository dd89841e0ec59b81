/*
 * Checks a SQL Server datasource descriptor before use: the descriptor, its identifier, and its
 * server and database text are checked in order.
 */
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Infrastructure.Advanced.OdbcManagement
{
    /// <summary>
    /// Extension methods for <seealso cref="SqlServerDatasourceDescriptor"/>.
    /// </summary>
    public static class SqlServerDatasourceDescriptorExtensions
    {
        /// <summary>
        /// Runs all asserts.
        /// </summary>
        public static void Assert(this SqlServerDatasourceDescriptor descriptor)
        {
            // Checked first because the following lines read members of the descriptor.
            Assertion.NotNull(descriptor, () => descriptor);
            descriptor.Identifier.Assert();
            // The constructor leaves ServerUri and Database unset, so callers must assign both
            // before this check can pass.
            Assertion.NotNullOrWhiteSpace(descriptor.ServerUri, () => descriptor.ServerUri);
            Assertion.NotNullOrWhiteSpace(descriptor.Database, () => descriptor.Database);
        }
    }
}

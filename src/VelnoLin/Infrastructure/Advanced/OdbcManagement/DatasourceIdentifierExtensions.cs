using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Infrastructure.Advanced.OdbcManagement
{
    /// <summary>
    /// DatasourceIdentifier instance extension methods
    /// </summary>
    public static class DatasourceIdentifierExtensions
    {
        /// <summary>
        /// Asserts that the instance is in a correct state
        /// </summary>
        /// <param name="identifier">The identifier instance to perform the assertion against</param>
        public static void Assert(this DatasourceIdentifier identifier)
        {
            Assertion.NotNull(identifier, () => identifier);

            // An empty name would give paths ending in a trailing backslash, so null and empty
            // names are both rejected here.
            Assertion.NotNullOrEmpty(identifier.Name, () => identifier.Name);
        }
    }
}

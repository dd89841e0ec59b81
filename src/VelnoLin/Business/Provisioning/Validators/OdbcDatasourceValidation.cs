using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Business.Provisioning.Validators
{
    /// <summary>
    /// Validation logic for instance of <see cref="IOdbcDatasource"/> on the client side
    /// </summary>
    public static class OdbcDatasourceValidation
    {
        /// <summary>
        /// Checks for the validity of the <see cref="IOdbcDatasource"/>
        /// </summary>
        /// <param name="request">
        /// The implementation of <see cref="IOdbcDatasource"/> to verify
        /// </param>
        public static void Assert(this IOdbcDatasource request)
        {
            // Unlike the other validators, these fields use NotNullOrEmpty, so a value of only
            // spaces passes.
            Assertion.NotNull(request, () => request);
            // ServerUri is checked only for presence, not parsed as a URI.
            Assertion.NotNullOrEmpty(request.ServerUri, () => request.ServerUri);
            Assertion.NotNullOrEmpty(request.Name, () => request.Name);
            Assertion.NotNullOrEmpty(request.Database, () => request.Database);
        }
    }
}

/*
 * A provisioning exception that can carry the data returned by a database server validation; that
 * data is readable only inside the assembly.
 */
namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using VelnoLin.Business.Provisioning.TransitionSteps;
    using VelnoLin.Infrastructure.Core.Exceptions;

    internal class DatabaseServerValidationException: ProvisioningException
    {
        private readonly DatabaseServerValidationResponseData _responseData;

        /// <summary>
        /// With this constructor ResponseData stays null, so readers must check it before use.
        /// </summary>
        public DatabaseServerValidationException(string message): base(message)
        {
        }

        public DatabaseServerValidationException(string message, DatabaseServerValidationResponseData responseData): base(message)
        {
            _responseData = responseData;
        }


        internal DatabaseServerValidationResponseData ResponseData { get { return _responseData; } }
    }
}

using VelnoLin.Business.Provisioning.JobEngine.TransitionSteps;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Infrastructure.Advanced.WindowsInstallerManagement;

namespace VelnoLin.Business.Provisioning.TransitionSteps
{
    /// <summary>
    /// Repräsentiert die Antwortdaten der Prerequisite-Prüfungen zu einer serverseitigen Demontage.
    /// </summary>
    public class UninstallServerPrerequisitesResponseData : RetrieveServerPrerequisitesResponseData
    {
        #region Constructors


        /// <summary>
        /// Creates a new instance of type <see cref="UninstallServerPrerequisitesResponseData" />.
        /// </summary>
        /// <param name="request"></param>
        public UninstallServerPrerequisitesResponseData(TransitionRequest request)
            : base(request)
        {
        }

        #endregion
    }

    /// <summary>
    /// Provides extension methods for instances of type <see cref="UninstallServerPrerequisitesResponseData" />.
    /// </summary>
    public static class UninstallServerPrerequisitesResponseDataExtension
    {
        #region Public Methods

        /// <summary>
        /// Asserts the integrity of the specified response data by checking
        /// for core conditions that must be fulfilled in any case to consider
        /// the instance as valid.
        /// </summary>
        /// <param name="responseData">
        /// The instance holding the response data that shall be asserted.
        /// </param>
        public static void Assert(this UninstallServerPrerequisitesResponseData responseData)
        {
            // Checks for null first, so the shared base checks never receive a null instance.
            Assertion.NotNull(responseData, () => responseData);
            // Called as a static method to apply the general response-data checks after the null
            // check.
            TransitionResponseDataExtensions.Assert(responseData);
        }

        #endregion
    }
}

using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Business.Sidexis3GApp.Contracts.License
{
    /// <summary>
    /// Contains registration data.
    /// </summary>
    public class RegistrationInfo : IVersionableConfiguration
    {
        // this class is only a data container
        #region Properties (2)

        /// <summary>
        /// Gets or sets the registration number to test against.
        /// </summary>
        public long RegistrationNumber
        {
            // Plain auto-property with no range check; any long value is accepted here.
            get;
            set;
        }

        /// <summary>
        /// Gets the type identifier of this configuration model.
        /// </summary>
        public string TypeIdentifier
        {
            get
            {
                // Fixed identifier for this configuration type; changing it can detach previously
                // stored registration data.
                return "RegistrationInfo";
            }
        }
        #endregion Properties (2)
    }
}

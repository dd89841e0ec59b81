/*
 * Resolves the REST role once, in the static constructor, by parsing the consumer configuration's
 * RestRole string into FenterixRestRoles, so every use of Role shares that single value.
 */
using VelnoLin.Tools.Configuration.Contracts;
using VelnoLin.Tools.Configuration.Contracts.FenterixRestRole;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Tools.Configuration
{
    /// <summary>
    ///   A rest client role
    /// </summary>
    public abstract class RestRoleProvider 
    {
        #region Properties

        public static FenterixRestRoles Role { get; private set; }

        #endregion

        #region Constructors

        static RestRoleProvider()
        {
            // An unparseable value throws inside the type initializer, so the first access to Role
            // fails wrapped in a TypeInitializationException.
            if (System.Enum.TryParse(ServiceConsumerConfiguration.GetInstance().RestRole, out FenterixRestRoles role))
                Role = role;
            else
                throw new FenterixConfigurationErrorsException(string.Format("Rest Role for {0} is not supported", ServiceConsumerConfiguration.GetInstance().RestRole));
        }

        #endregion
    }
}

/*
 * Lists client identifiers with no explicit values, so each takes its zero-based position, such as
 * S4ServerName = 2; inserting or reordering members shifts every later value.
 */
namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Substitutions
{
    public enum ClientConfigSubstitutionIdentifiers
    {
        MachineName,

        S4InstallLocation,

        S4ServerName,

        CurrentS4Version,

        PDataUncPath,

        SecurePDataUncPath,

        PDataFastPath,

        SecurePDataFastPath,

        ServiceNonSslPort,

        AppServiceSslPort,

        ServiceSslPort,

        SecuredDataServicesPort,

        HighSecuredAppServicesPort,

        RabbitMqServerName,

        RabbitMqServicePort,

        /// <summary>
        /// Value 15, where the server enum has DatabasePort, so numeric casts between the two enums
        /// match only below this.
        /// </summary>
        SxUserPassword,

        CurrentS4ClientInstallationDate
    }
}

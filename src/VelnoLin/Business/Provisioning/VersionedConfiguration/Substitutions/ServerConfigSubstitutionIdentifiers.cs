/*
 * Lists server identifiers numbered by position from zero; MachineName (0) through
 * RabbitMqServicePort (14) share names and values with the client enum.
 */
namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Substitutions
{
    public enum ServerConfigSubstitutionIdentifiers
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
        /// Value 15, where the client enum has SxUserPassword; members from here on differ between
        /// the two enums.
        /// </summary>
        DatabasePort,

        SqlServerName,

        SqlConnectionString,

        SqlAdminConnectionString
    }
}

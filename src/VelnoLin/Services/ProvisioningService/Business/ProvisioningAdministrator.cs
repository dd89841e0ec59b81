/*
 * Converts provisioning-job data between the service contracts (request objects and
 * ProvisioningJobDescriptor) and the ProvisioningJobItem records read and written by
 * ProvisioningJobRepository. Every public method takes the same path: validate the database
 * descriptor and the request, call one repository method that reports problems through an out
 * error string, turn a non-empty error into an error Response, and otherwise wrap the mapped
 * result in a succeeded Response. The two private MapFrom overloads copy the fields in each
 * direction, with enum values stored as integers on the item side. The class holds no state, all
 * its members are static, and as an abstract class it cannot be instantiated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Infrastructure.Core;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;
using VelnoLin.Infrastructure.DatabaseManagement.ProvisioningJob;
using VelnoLin.Services.ProvisioningService.Contracts;
using VelnoLin.Services.Core;

namespace VelnoLin.Services.ProvisioningService.Business
{
    /// <summary>
    /// Administrates provisioning jobs.
    /// </summary>
    public abstract class ProvisioningAdministrator
    {
        #region methods

        /// <summary>
        /// Gets initial server job.
        /// </summary>
        /// <param name="databaseDescriptor">The database descriptor.</param>
        /// <param name="request">The request.</param>
        /// <returns>The Response.</returns>
        public static Response<ProvisioningJobDescriptor> GetServerInitialJob( DatabaseDescriptor databaseDescriptor, GetServerProvisioningJobRequest request )
        {
            // The whole body sits in a try so that an exception from validation, the repository
            // call or the mapping reaches the caller as a failed Response rather than propagating.
            // Every public method below repeats this shape.
            try
            {
                // Both arguments are validated before the repository is touched. If validation
                // throws, the catch below turns it into an error response.
                databaseDescriptor.Assert();
                request.Assert();

                // The lookup is keyed by the request's package and version plus a fixed 0. The
                // repository reports failure only through error, so error is inspected before the
                // returned item.
                var provisioningJobItem = ProvisioningJobRepository.LoadServerItem( databaseDescriptor, request.PackageId, request.VersionId, 0,
                                                                                    out string error );
                // The error check comes first. If the repository set an error, any item it also
                // returned is discarded, and the caller sees only the failure text appended to the
                // message.
                if( !String.IsNullOrEmpty( error ) )
                {
                    return Response<ProvisioningJobDescriptor>.CreateErrorResponse( "Retrieving server initial job failed. {0}", error );
                }

                // Finding no matching job is not a failure. The response succeeds with a null
                // Result, so callers must check Result as well as Succeeded to tell "nothing
                // found" from "found".
                if( provisioningJobItem == null )
                {
                    return new Response<ProvisioningJobDescriptor>
                           {
                               Succeeded = true,
                               Result    = null,
                           };
                }

                // The repository record is copied by the item-to-descriptor MapFrom, so the caller
                // receives the contract type rather than the repository's item type.
                return new Response<ProvisioningJobDescriptor>
                       {
                           Succeeded = true,
                           Result    = MapFrom( provisioningJobItem ),
                       };
            }
            catch( Exception e )
            {
                // Thrown exceptions go through the exception overload of CreateErrorResponse,
                // while repository-reported errors above use the format-string overload. The
                // caller therefore sees two different message forms depending on how the failure
                // arose.
                return Response<ProvisioningJobDescriptor>.CreateErrorResponse( e, "Error on retrieving server initial job." );
            }
        }

        /// <summary>
        /// Gets initial server jobs.
        /// </summary>
        /// <param name="databaseDescriptor">The database descriptor.</param>
        /// <param name="request">The request.</param>
        /// <returns>The Response.</returns>
        public static Response<List<ProvisioningJobDescriptor>> GetServerInitialJobs( DatabaseDescriptor databaseDescriptor, GetServerProvisioningJobRequest request )
        {
            // Follows the same validate, load, check-error and map steps as GetServerInitialJob,
            // but returns every matching job instead of one.
            try
            {
                databaseDescriptor.Assert();
                request.Assert();

                // Only request.VersionId filters this lookup; request.PackageId is not passed,
                // although the whole request is still validated above. The returned collection may
                // be null.
                var initialProvisioningJobItems = ProvisioningJobRepository.TryLoadServerItems( databaseDescriptor, request.VersionId, out string error );
                if( !String.IsNullOrEmpty( error ) )
                {
                    return Response<List<ProvisioningJobDescriptor>>.CreateErrorResponse( "Retrieving server initial jobs failed. {0}", error );
                }

                // A null collection gives a succeeded response with a null Result. An empty
                // collection falls through and gives an empty list, so callers may see either one
                // for "no jobs".
                if( initialProvisioningJobItems == null )
                {
                    return new Response<List<ProvisioningJobDescriptor>>
                           {
                               Succeeded = true,
                               Result    = null,
                           };
                }

                // Select(MapFrom) picks the item-to-descriptor overload from the element type.
                // ToList forces the mapping to run now, inside the try. A lazy sequence would
                // defer the mapping until the caller enumerates it, and a mapping exception would
                // then escape this catch.
                var initialProvisioningJobDescriptors = initialProvisioningJobItems.Select( MapFrom )
                                                                                   .ToList();

                return new Response<List<ProvisioningJobDescriptor>>
                       {
                           Succeeded = true,
                           Result    = initialProvisioningJobDescriptors,
                       };
            }
            catch( Exception e )
            {
                return Response<List<ProvisioningJobDescriptor>>.CreateErrorResponse( e, "Error on retrieving server initial job." );
            }
        }

        /// <summary>
        /// Gets initial server jobs.
        /// </summary>
        /// <param name="databaseDescriptor">The database descriptor.</param>
        /// <returns>The Response.</returns>
        public static Response<IEnumerable<ProvisioningJobDescriptor>> GetServerInitialJobs( DatabaseDescriptor databaseDescriptor )
        {
            // This overload takes no request, so only the database descriptor is validated, and
            // the repository is called without a version argument. Apart from the declared
            // IEnumerable result type, the response has the same shape as the request-based
            // overload.
            try
            {
                databaseDescriptor.Assert();

                var initialProvisioningJobItems = ProvisioningJobRepository.TryLoadServerItems( databaseDescriptor, out string error );
                if( !String.IsNullOrEmpty( error ) )
                {
                    return Response<IEnumerable<ProvisioningJobDescriptor>>.CreateErrorResponse( "Retrieving server initial jobs failed. {0}", error );
                }

                // As above, a null collection yields a null Result, while an empty collection
                // yields an empty list.
                if( initialProvisioningJobItems == null )
                {
                    return new Response<IEnumerable<ProvisioningJobDescriptor>>
                           {
                               Succeeded = true,
                               Result    = null,
                           };
                }

                // Although the declared result is IEnumerable, the value is a fully built List.
                // The mapping has already run inside the try, so the caller can enumerate the
                // result repeatedly without re-running MapFrom or re-reading the source
                // collection.
                var initialProvisioningJobDescriptors = initialProvisioningJobItems.Select( MapFrom )
                                                                                   .ToList();

                return new Response<IEnumerable<ProvisioningJobDescriptor>>
                       {
                           Succeeded = true,
                           Result    = initialProvisioningJobDescriptors,
                       };
            }
            catch( Exception e )
            {
                return Response<IEnumerable<ProvisioningJobDescriptor>>.CreateErrorResponse( e, "Error on retrieving server initial job." );
            }
        }

        /// <summary>
        /// Gets the initial client job.
        /// </summary>
        /// <param name="databaseDescriptor">The database descriptor.</param>
        /// <param name="request">The request.</param>
        /// <returns>The Response.</returns>
        public static Response<ProvisioningJobDescriptor> GetClientInitialJob( DatabaseDescriptor databaseDescriptor, GetClientProvisioningJobRequest request )
        {
            // Mirrors GetServerInitialJob, except that the lookup is also keyed by a client name,
            // which may be replaced before the call.
            try
            {
                databaseDescriptor.Assert();
                request.Assert();

                // The name is copied into a local so that the request object stays unchanged when
                // the SQLite case below overrides it.
                string clientName = request.ClientName;
                // When the database system is SQLite (a local file), the client name from the request is ignored
                // and the lookup always uses "localhost". Every other database system uses the
                // client name as sent.
                if( databaseDescriptor.DatabaseSystem == DatabaseSystemName.SQLite )
                {
                    clientName = "localhost";
                }

                // The key is package, version, the same fixed 0 used by the server lookup, and the
                // possibly overridden client name. For example, a SQLite request naming "stationA"
                // is looked up under "localhost".
                var provisioningJobItem = ProvisioningJobRepository.LoadClientItem( databaseDescriptor, request.PackageId, request.VersionId, 0, clientName, out string error );

                if( !String.IsNullOrEmpty( error ) )
                {
                    return Response<ProvisioningJobDescriptor>.CreateErrorResponse( "Retrieving client initial job failed. {0}", error );
                }

                // As on the server side, a missing client job yields success with a null Result
                // rather than an error.
                if( provisioningJobItem == null )
                {
                    return new Response<ProvisioningJobDescriptor>
                           {
                               Succeeded = true,
                               Result    = null,
                           };
                }

                return new Response<ProvisioningJobDescriptor>
                       {
                           Succeeded = true,
                           Result    = MapFrom( provisioningJobItem ),
                       };
            }
            catch( Exception e )
            {
                // An exception raised while validating the request also lands here, so it is
                // reported with the same message as a failure during lookup or mapping.
                return Response<ProvisioningJobDescriptor>.CreateErrorResponse( e, "Error on retrieving client initial job." );
            }
        }


        /// <summary>
        /// Saves the specified provisioning job descriptor.
        /// </summary>
        /// <param name="databaseDescriptor">The database descriptor.</param>
        /// <param name="request">The request.</param>
        /// <returns>The Response.</returns>
        public static Response Save( DatabaseDescriptor databaseDescriptor, SaveProvisioningJobRequest request )
        {
            // Writes one job through the repository. Nothing is read back, so a successful
            // response carries no result beyond Succeeded.
            try
            {
                databaseDescriptor.Assert();
                request.Assert();

                // The package and version arguments come from the request, while the mapped item
                // carries the descriptor's own PackageId and VersionId. Both sets are passed as
                // given, without being compared with each other.
                ProvisioningJobRepository.Save( databaseDescriptor, request.PackageId, request.VersionId, MapFrom( request.ProvisioningJobDescriptor ), out string error );
                if( !String.IsNullOrEmpty( error ) )
                {
                    return Response.CreateErrorResponse( "Saving provisioning job descriptor failed. {0}", error );
                }

                return new Response { Succeeded = true, };
            }
            catch( Exception e )
            {
                return Response.CreateErrorResponse( e, "Error on saving provisioning job descriptor." );
            }
        }

        /// <summary>
        /// Saves the specified provisioning job descriptor.
        /// </summary>
        /// <param name="databaseDescriptor">The database descriptor.</param>
        /// <param name="provisioningJobDescriptor">The provisioning job descriptor.</param>
        /// <returns>The Response.</returns>
        public static Response Save( DatabaseDescriptor databaseDescriptor, ProvisioningJobDescriptor provisioningJobDescriptor )
        {
            // This overload serves callers that hold a descriptor without a request. The package
            // and version keys are read from the descriptor itself, so they always match the
            // values inside the mapped item.
            try
            {
                databaseDescriptor.Assert();
                // Only a non-null check is made on the descriptor, in place of the request
                // validation done by the other overload. It must come first because the next call
                // dereferences the descriptor's PackageId and VersionId.
                Assertion.NotNull( provisioningJobDescriptor, "provisioningJobDescriptor" );

                ProvisioningJobRepository.Save( databaseDescriptor, provisioningJobDescriptor.PackageId, provisioningJobDescriptor.VersionId, MapFrom( provisioningJobDescriptor ), out string error );
                if( !String.IsNullOrEmpty( error ) )
                {
                    return Response.CreateErrorResponse( "Saving provisioning job descriptor failed. {0}", error );
                }

                return new Response { Succeeded = true, };
            }
            catch( Exception e )
            {
                return Response.CreateErrorResponse( e, "Error on saving provisioning job descriptor." );
            }
        }

        /// <summary>
        /// Deletes the specified request.
        /// </summary>
        /// <param name="databaseDescriptor">The database descriptor.</param>
        /// <param name="request">The request.</param>
        /// <returns>The Response.</returns>
        public static Response Delete( DatabaseDescriptor databaseDescriptor, DeleteProvisioningJobRequest request )
        {
            // Removes a single job, identified by its item id within a package and version. Like
            // Save, it returns nothing beyond success.
            try
            {
                databaseDescriptor.Assert();
                request.Assert();

                // All three keys come straight from the request. Apart from exceptions, a
                // non-empty error is the only failure signal the repository gives.
                ProvisioningJobRepository.Delete( databaseDescriptor, request.PackageId, request.VersionId, request.ProvisioningJobItemId, out string error );
                if( !String.IsNullOrEmpty( error ) )
                {
                    return Response.CreateErrorResponse( "Deleting provisioning job descriptor failed. {0}", error );
                }

                return new Response
                       {
                           Succeeded = true,
                       };
            }
            catch( Exception e )
            {
                return Response.CreateErrorResponse( e, "Error on deleting provisioning job descriptor." );
            }
        }

        /// <summary>
        /// Maps from job item to job descriptor.
        /// </summary>
        /// <param name="jobItem">The job item.</param>
        /// <returns>The ProvisioningJobDescriptor.</returns>
        private static ProvisioningJobDescriptor MapFrom( ProvisioningJobItem jobItem )
        {
            // Item-to-descriptor copy used by every read method. Plain values are copied as they
            // stand, and integer enum columns are converted back through EnumConverter. jobItem is
            // dereferenced immediately, so it must not be null; the single-item readers check for
            // null before calling this.
            var jobDescriptor = new ProvisioningJobDescriptor
                                {
                                    Id = jobItem.Id,
                                };

            jobDescriptor.PackageId                       = jobItem.PackageId;
            jobDescriptor.Package                         = jobItem.Package;
            jobDescriptor.VersionId                       = jobItem.VersionId;
            jobDescriptor.Version                         = jobItem.Version;
            jobDescriptor.Tenant                          = jobItem.Tenant;
            jobDescriptor.StartedAt                       = jobItem.StartedAt;
            jobDescriptor.IsContinuation                  = jobItem.IsContinuation;
            // The integer codes stored on the item become typed enums here, and the reverse
            // mapping stores them with an int cast. The round trip therefore depends on each
            // enum's numeric values: renumbering an enum would change how records already stored
            // read back.
            jobDescriptor.JobType                         = EnumConverter<JobType>.ConvertFrom( jobItem.JobType );
            jobDescriptor.TargetType                      = EnumConverter<TargetType>.ConvertFrom( jobItem.TargetType );
            jobDescriptor.Target                          = jobItem.Target;
            jobDescriptor.JobStatus                       = EnumConverter<JobStatus>.ConvertFrom( jobItem.JobStatus );
            jobDescriptor.DbServer                        = jobItem.DbServer;
            jobDescriptor.DbSqlServerInstance             = jobItem.DbSqlServerInstance;
            jobDescriptor.DbPort                          = jobItem.DbPort;
            // The nullable settings, which the reverse mapping keeps as null, come back through
            // the same EnumConverter calls as the required enums.
            jobDescriptor.DbSqlServerAuthenticationMode   = EnumConverter<SqlServerAuthenticationMode>.ConvertFrom( jobItem.DbSqlServerAuthenticationMode );
            jobDescriptor.DbSqlServerNetworkProtocol      = EnumConverter<SqlServerNetworkProtocol>.ConvertFrom( jobItem.DbSqlServerNetworkProtocol );
            jobDescriptor.DbSqlServerBrowserIsActive      = jobItem.DbSqlServerBrowserIsActive;
            jobDescriptor.DbSqlServerAdminUser            = jobItem.DbSqlServerAdminUser;
            // Credential fields are copied unchanged in both directions; this class applies no
            // transformation to them.
            jobDescriptor.DbSqlServerAdminPassword        = jobItem.DbSqlServerAdminPassword;
            jobDescriptor.DbSqlServerStandardUser         = jobItem.DbSqlServerStandardUser;
            jobDescriptor.DbSqlServerStandardPassword     = jobItem.DbSqlServerStandardPassword;
            jobDescriptor.DbSqlServerIsIntegratedSecurityAvailable = jobItem.DbSqlServerIsIntegratedSecurityAvailable;
            jobDescriptor.DbSqlServerSeedUser             = jobItem.DbSqlServerSeedUser;
            jobDescriptor.DbSqlServerSeedPassword         = jobItem.DbSqlServerSeedPassword;
            jobDescriptor.DbSqlServerWindowsAdmins        = jobItem.DbSqlServerWindowsAdmins;
            jobDescriptor.DbSqlServerWindowsStandardUsers = jobItem.DbSqlServerWindowsStandardUsers;
            jobDescriptor.DbBackupShare                   = jobItem.DbBackupShare;
            jobDescriptor.DbBackupTime                    = jobItem.DbBackupTime;
            jobDescriptor.DbBackupIntervallHours          = jobItem.DbBackupIntervallHours;
            jobDescriptor.DbBackupRetentionDays           = jobItem.DbBackupRetentionDays;
            jobDescriptor.ServiceHostType                 = EnumConverter<ServiceHostType>.ConvertFrom( jobItem.ServiceHostType );
            jobDescriptor.ServiceUriHostName              = jobItem.ServiceUriHostName;
            jobDescriptor.ServiceUriScheme                = jobItem.ServiceUriScheme;
            jobDescriptor.ServiceUriPort                  = jobItem.ServiceUriPort;
            jobDescriptor.ServiceUriSslPort               = jobItem.ServiceUriSslPort;
            jobDescriptor.AppServiceUriSslPort            = jobItem.AppServiceUriSslPort;
            jobDescriptor.SecuredDataServicesPort         = jobItem.SecuredDataServicesPort;
            jobDescriptor.HighSecuredAppServicesPort      = jobItem.HighSecuredAppServicesPort;
            jobDescriptor.RabbitMqServicePort             = jobItem.RabbitMqServicePort;
            jobDescriptor.RabbitMqServerName              = jobItem.RabbitMqServerName;
            jobDescriptor.ServiceUriHostHeader            = jobItem.ServiceUriHostHeader;
            jobDescriptor.ServiceUriRootPath              = jobItem.ServiceUriRootPath;
            jobDescriptor.WindowsServiceUserType          = EnumConverter<WindowsServiceUserType>.ConvertFrom( jobItem.WindowsServiceUserType );
            jobDescriptor.WindowsServiceUserName          = jobItem.WindowsServiceUserName;
            jobDescriptor.WindowsServicePassword          = jobItem.WindowsServicePassword;
            jobDescriptor.PdataPath                       = jobItem.PdataPath;
            jobDescriptor.PdataShareIsOnNas               = jobItem.PdataShareIsOnNas;
            jobDescriptor.PdataShareUsers                 = jobItem.PdataShareUsers;
            jobDescriptor.DeploymentPath                  = jobItem.DeploymentPath;
            jobDescriptor.DeploymentShareIsOnNas          = jobItem.DeploymentShareIsOnNas;
            jobDescriptor.DeploymentShareUsers            = jobItem.DeploymentShareUsers;
            jobDescriptor.PluginConfigurationMigrationStatus = EnumConverter<PluginConfigurationMigrationStatus>.ConvertFrom( jobItem.PluginConfigurationMigrationStatus );
            jobDescriptor.StationConfigurationMigrationStatus = EnumConverter<StationConfigurationMigrationStatus>.ConvertFrom( jobItem.StationConfigurationMigrationStatus );
            jobDescriptor.GlobalConfigurationMigrationStatus = EnumConverter<GlobalConfigurationMigrationStatus>.ConvertFrom( jobItem.GlobalConfigurationMigrationStatus );
            jobDescriptor.SecurePDataPath                 = jobItem.SecurePDataPath;

            return jobDescriptor;
        }

        /// <summary>
        /// Maps from job descriptor to job item.
        /// </summary>
        /// <param name="jobDescriptor">The job descriptor.</param>
        /// <returns>The ProvisioningJobItem.</returns>
        private static ProvisioningJobItem MapFrom( ProvisioningJobDescriptor jobDescriptor )
        {
            // Descriptor-to-item copy used by both Save overloads. Identity fields are set in the
            // initializer and the rest are assigned afterwards. Enum values become integers, and
            // those checked against null are kept as null instead of being cast.
            var jobItem = new ProvisioningJobItem
                          {
                              Id        = jobDescriptor.Id,
                              PackageId = jobDescriptor.PackageId,
                              Package   = jobDescriptor.Package,
                              VersionId = jobDescriptor.VersionId,
                              Version   = jobDescriptor.Version,
                              Tenant    = jobDescriptor.Tenant,
                          };

            jobItem.StartedAt                                     = jobDescriptor.StartedAt;
            jobItem.IsContinuation                                = jobDescriptor.IsContinuation;
            // A plain int cast stores the enum's numeric value. For example, a member declared
            // with value 2 is stored as 2 and is passed to EnumConverter again when loaded.
            jobItem.JobType                                       = (int) jobDescriptor.JobType;
            jobItem.TargetType                                    = (int) jobDescriptor.TargetType;
            jobItem.Target                                        = jobDescriptor.Target;
            jobItem.JobStatus                                     = (int) jobDescriptor.JobStatus;
            jobItem.DbServer                                      = jobDescriptor.DbServer;
            jobItem.DbSqlServerInstance                           = jobDescriptor.DbSqlServerInstance;
            jobItem.DbPort                                        = jobDescriptor.DbPort;
            // These settings are nullable on the descriptor. A null stays null on the item;
            // otherwise Value is cast to int. This keeps "unset" distinguishable from every real
            // enum value, including one whose code is 0.
            jobItem.DbSqlServerAuthenticationMode                 = jobDescriptor.DbSqlServerAuthenticationMode != null ? (int?) jobDescriptor.DbSqlServerAuthenticationMode.Value : null;
            jobItem.DbSqlServerNetworkProtocol                    = jobDescriptor.DbSqlServerNetworkProtocol != null ? (int?) jobDescriptor.DbSqlServerNetworkProtocol.Value : null;
            jobItem.DbSqlServerBrowserIsActive                    = jobDescriptor.DbSqlServerBrowserIsActive;
            jobItem.DbSqlServerAdminUser                          = jobDescriptor.DbSqlServerAdminUser;
            jobItem.DbSqlServerAdminPassword                      = jobDescriptor.DbSqlServerAdminPassword;
            jobItem.DbSqlServerStandardUser                       = jobDescriptor.DbSqlServerStandardUser;
            jobItem.DbSqlServerStandardPassword                   = jobDescriptor.DbSqlServerStandardPassword;
            jobItem.DbSqlServerIsIntegratedSecurityAvailable      = jobDescriptor.DbSqlServerIsIntegratedSecurityAvailable;
            jobItem.DbSqlServerSeedUser                           = jobDescriptor.DbSqlServerSeedUser;
            jobItem.DbSqlServerSeedPassword                       = jobDescriptor.DbSqlServerSeedPassword;
            jobItem.DbSqlServerWindowsAdmins                      = jobDescriptor.DbSqlServerWindowsAdmins;
            jobItem.DbSqlServerWindowsStandardUsers               = jobDescriptor.DbSqlServerWindowsStandardUsers;
            jobItem.DbBackupShare                                 = jobDescriptor.DbBackupShare;
            jobItem.DbBackupTime                                  = jobDescriptor.DbBackupTime;
            jobItem.DbBackupIntervallHours                        = jobDescriptor.DbBackupIntervallHours;
            jobItem.DbBackupRetentionDays                         = jobDescriptor.DbBackupRetentionDays;
            jobItem.ServiceHostType                               = jobDescriptor.ServiceHostType != null ? (int?) jobDescriptor.ServiceHostType.Value : null;
            jobItem.ServiceUriHostName                            = jobDescriptor.ServiceUriHostName;
            jobItem.ServiceUriScheme                              = jobDescriptor.ServiceUriScheme;
            jobItem.ServiceUriPort                                = jobDescriptor.ServiceUriPort;
            jobItem.ServiceUriSslPort                             = jobDescriptor.ServiceUriSslPort;
            jobItem.AppServiceUriSslPort                          = jobDescriptor.AppServiceUriSslPort;
            jobItem.SecuredDataServicesPort                       = jobDescriptor.SecuredDataServicesPort;
            jobItem.HighSecuredAppServicesPort                    = jobDescriptor.HighSecuredAppServicesPort;
            jobItem.RabbitMqServicePort                           = jobDescriptor.RabbitMqServicePort;
            jobItem.RabbitMqServerName                            = jobDescriptor.RabbitMqServerName;
            jobItem.ServiceUriHostHeader                          = jobDescriptor.ServiceUriHostHeader;
            jobItem.ServiceUriRootPath                            = jobDescriptor.ServiceUriRootPath;
            jobItem.WindowsServiceUserType                        = jobDescriptor.WindowsServiceUserType != null ? (int?) jobDescriptor.WindowsServiceUserType.Value : null;
            jobItem.WindowsServiceUserName                        = jobDescriptor.WindowsServiceUserName;
            jobItem.WindowsServicePassword                        = jobDescriptor.WindowsServicePassword;
            jobItem.PdataPath                                     = jobDescriptor.PdataPath;
            jobItem.PdataShareIsOnNas                             = jobDescriptor.PdataShareIsOnNas;
            jobItem.PdataShareUsers                               = jobDescriptor.PdataShareUsers;
            jobItem.DeploymentPath                                = jobDescriptor.DeploymentPath;
            jobItem.DeploymentShareIsOnNas                        = jobDescriptor.DeploymentShareIsOnNas;
            jobItem.DeploymentShareUsers                          = jobDescriptor.DeploymentShareUsers;
            // The three migration statuses are cast directly, like JobType, without the null
            // handling used for the nullable settings above.
            jobItem.PluginConfigurationMigrationStatus            = (int) jobDescriptor.PluginConfigurationMigrationStatus;
            jobItem.StationConfigurationMigrationStatus           = (int) jobDescriptor.StationConfigurationMigrationStatus;
            jobItem.GlobalConfigurationMigrationStatus            = (int) jobDescriptor.GlobalConfigurationMigrationStatus;
            jobItem.SecurePDataPath                               = jobDescriptor.SecurePDataPath;

            return jobItem;
        }

        #endregion
    }
}

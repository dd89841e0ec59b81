/*
 * Resolves the data services root URL in a fixed sequence: it reads a share path from the local
 * machine registry, checks that a discovery XML file exists under that share, and reads a host and
 * port from the file. Each failed step returns an error response with its own error code and the
 * probing messages gathered so far in a shared list. On success the result is an https URL built
 * from the host, the port and a fixed path. Any thrown exception ends in a generic exception error
 * response.
 */
namespace VelnoLin.Business.Provisioning.Helper
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;

    using Microsoft.Win32;

    using VelnoLin.Business.Provisioning.TransitionSteps;
    using VelnoLin.Infrastructure.Core.WindowsRegistry;
    using VelnoLin.Services.Core;

    /// <summary>
    /// Reads the deployment share path from the registry, then builds the data services root URL
    /// from the service discovery file found under that share.
    /// </summary>
    public class DataServicesRootUrlHelper
    {
        /// <summary>
        /// Every exit returns a Response, either a success with Result set or an error built by
        /// CreateErrorResponse, because exceptions are caught below.
        /// </summary>
        public static Response<string> GetDataServicesRootUrl()
        {
            // Declared outside the try block so the catch block can still pass on the messages
            // collected before an exception.
            var logMessages = new List<string>();
            try
            {
                // Only the success path returns this object, and each error exit builds a new
                // response.
                var response = new Response<string> { Succeeded = true };

                // Both the key and the value must exist and the read must report no error before
                // the share path is used.
                var dataMediaShare = RegistryHandler.ReadStringValue(
                                        RegistryHive.LocalMachine,
                                        RegistryView.Default,
                                        @"Software\Evvovik\SIDEXIS4\Provisioning\DeploymentShare",
                                        out var keyUnknown,
                                        out var valueUnknown,
                                        out var registryReadError);

                // The error string is checked before the unknown flags, so a failed read reports
                // ReadDeploymentShareFromRegistryFailed even if a flag is also set.
                if (!string.IsNullOrEmpty(registryReadError))
                {
                    return Response<string>.CreateErrorResponse(
                        new ErrorDescriptor(FenterixBusinessProvisioningComponentCode.RetrieveClientPrerequisitesStep, RetrieveClientPrerequisitesErrorCode.ReadDeploymentShareFromRegistryFailed),
                        logMessages,
                        @"Retrieving deployment share from registry failed. {0}",
                        registryReadError);
                }

                // A missing key and a missing value give the same error code.
                if (keyUnknown || valueUnknown)
                {
                    return Response<string>.CreateErrorResponse(
                        new ErrorDescriptor(FenterixBusinessProvisioningComponentCode.RetrieveClientPrerequisitesStep, RetrieveClientPrerequisitesErrorCode.DeploymentShareKeyNotFound),
                        logMessages,
                        @"Cannot find deployment share key in registry.");
                }

                logMessages.Add(string.Format(@"Probing: Deployment share found in registry: '{0}'.", dataMediaShare));

                // The discovery file must sit at <share>\Setup\Sidexis4\servicediscovery.xml; any
                // other location returns error code 5.
                var serviceDiscoveryFile = Path.Combine(dataMediaShare, @"Setup", @"Sidexis4", "servicediscovery.xml");
                // For a share "\\srv\share" the path checked is
                // "\\srv\share\Setup\Sidexis4\servicediscovery.xml".
                if (!File.Exists(serviceDiscoveryFile))
                {
                    return Response<string>.CreateErrorResponse(
                        new ErrorDescriptor(FenterixBusinessProvisioningComponentCode.RetrieveClientPrerequisitesStep, RetrieveClientPrerequisitesErrorCode.CannotFindServiceDiscoveryFile),
                        logMessages,
                        @"Unable to find service discovery file '{0}'.",
                        serviceDiscoveryFile);
                }

                logMessages.Add(string.Format(@"Probing: Service discovery file found: '{0}'.", serviceDiscoveryFile));

                // The reader expects exactly serviceDiscovery > server, port in that order with no
                // other elements between; any deviation throws and ends in the exception response.
                using (var xmlReader = XmlReader.Create(serviceDiscoveryFile))
                {
                    xmlReader.ReadStartElement("serviceDiscovery");
                    xmlReader.ReadStartElement("server");
                    var host = xmlReader.ReadString();
                    xmlReader.ReadEndElement();
                    xmlReader.ReadStartElement("port");
                    var port = xmlReader.ReadString();
                    xmlReader.ReadEndElement();
                    // Closes serviceDiscovery, and anything after it in the file is not read.
                    xmlReader.ReadEndElement();
                    response.Result = $"https://{host}:{port}/evvovik/gbe/sidexis/817bb19c-95cb-40f3-9501-b7baa1d35cc5";
                    // The probing messages are attached here on success, while error paths pass
                    // them to CreateErrorResponse.
                    response.AppendInfo(logMessages);
                    return response;
                }
            }
            catch (Exception ex)
            {
                // This catches failures from the registry read, from Path.Combine and from the XML
                // reading.
                return Response<string>.CreateErrorResponse(
                    ex,
                    ErrorDescriptor.ExceptionDescriptor(FenterixBusinessProvisioningComponentCode.RetrieveClientPrerequisitesStep),
                    logMessages,
                    @"Error on getting data services root URL.");
            }
        }
    }
}

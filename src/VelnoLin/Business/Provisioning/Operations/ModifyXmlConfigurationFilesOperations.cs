/*
 * Writes configured values into XML configuration files after validating the request. Each
 * descriptor names a file and a set of nodes, and each node's key is used as an XPath query whose
 * first match gets the node's value. Cancellation is checked before each file and each node.
 */
using System;
using System.Threading;
using System.Xml;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.ProvisioningSteps;
using VelnoLin.Business.Provisioning.Validators;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Infrastructure.DatabaseManagement.Contracts;

namespace VelnoLin.Business.Provisioning.Operations
{
    public abstract class ModifyXmlConfigurationFilesOperations
    {
        public static void ModifyXmlConfigurationFiles(IModifyXmlConfigurationFiles modifyXmlConfigurationFiles, CancellationToken cancellationToken)
        {
            ConfigurationFileValidation.Assert(modifyXmlConfigurationFiles);

            cancellationToken.ThrowIfCancellationRequested();

            foreach (var descriptor in modifyXmlConfigurationFiles.ConfigFileDescriptors)
            {
                cancellationToken.ThrowIfCancellationRequested();

                foreach (var node in descriptor.Nodes)
                {
                    cancellationToken.ThrowIfCancellationRequested();

                    try
                    {
                        // The file is loaded and saved again for every node, so each change is on
                        // disk before the next one is attempted, and earlier changes remain if a
                        // later node fails.
                        var doc = new XmlDocument();
                        doc.Load(descriptor.ConfigurationFile);

                        var element = doc.SelectSingleNode(node.Key);
                        if (element == null)
                        {
                            throw new ProvisioningException($"Unable to find element '{node.Key}' in configuration file '{descriptor.ConfigurationFile}'.");
                        }

                        element.Value = node.Value;
                        doc.Save(descriptor.ConfigurationFile);
                    }
                    catch (Exception e)
                    {
                        // Any failure is rewrapped, including the not-found exception thrown
                        // above; only the original message is kept, not the inner exception.
                        throw new ProvisioningException($"Failure on writing {node.Key} attribute of RepositoryRoot node in {descriptor.ConfigurationFile} file. {e.Message}");
                    }
                }
            }
        }
    }
}

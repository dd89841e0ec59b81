/*
 * Validates a request to edit XML configuration files: it must hold at least one descriptor, each
 * naming an existing file. Every node pair in a descriptor needs a non-blank key and value, and
 * the request-level Assert hands each descriptor to the descriptor-level Assert in turn.
 */
using VelnoLin.Infrastructure.Core.Assertions;
using System;
using System.IO;
using System.Linq;
using VelnoLin.Business.Provisioning.Contracts;
using VelnoLin.Business.Provisioning.ProvisioningSteps;

namespace VelnoLin.Business.Provisioning.Validators
{
    public static class ConfigurationFileValidation
    {
        public static void Assert(this IModifyXmlConfigurationFiles request)
        {
            Assertion.NotNull(request, () => request);

            // Any() on a null collection throws ArgumentNullException, while an empty one gets
            // ArgumentException, whose message is the text "ConfigFileDescriptors".
            if (!request.ConfigFileDescriptors.Any())
                throw new ArgumentException(nameof(request.ConfigFileDescriptors));

            foreach( var p in request.ConfigFileDescriptors)
            {
                // Descriptors are checked in list order, so the first bad one is the one reported.
                p.Assert();
            }
        }

        public static void Assert(this ConfigurationFileDescriptor configurationFileDescriptor)
        {
            Assertion.NotNull(configurationFileDescriptor, () => configurationFileDescriptor);
            Assertion.IsTrue(File.Exists(configurationFileDescriptor.ConfigurationFile), $"Configuration file {configurationFileDescriptor.ConfigurationFile} does not exist.");
            // A descriptor with no nodes passes as long as its file exists.
            foreach (var node1 in configurationFileDescriptor.Nodes)
            {
                Assertion.NotNullOrWhiteSpace(node1.Key, () => node1.Key);
                Assertion.NotNullOrWhiteSpace(node1.Value, () => node1.Value);
            }
        }
    }
}

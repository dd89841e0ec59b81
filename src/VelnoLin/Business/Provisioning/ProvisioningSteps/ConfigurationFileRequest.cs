namespace VelnoLin.Business.Provisioning.ProvisioningSteps
{
    using System.Collections.Generic;
    using JobEngine.ActionSteps;
    using VelnoLin.Infrastructure.Core.Assertions;
    using System.Diagnostics;
    using System.IO;

    /// <summary>
    /// Defines a request for changing multiple configuration items in a configuration file.
    /// </summary>
    public class ConfigurationFileRequest:IActionRequest
    {
        /// <summary>
        /// Initializes a new instance of the ConfigurationFileRequest class.
        /// </summary>
        /// <param name="configFileDescriptors">
        /// The collection of config descriptor file.
        /// </param>
        public ConfigurationFileRequest(List<ConfigurationFileDescriptor> configFileDescriptors)
        {
            // The list is stored by reference, not copied, so later changes by the caller are
            // visible here.
            this.ConfigFileDescriptors = configFileDescriptors;
        }

        /// <summary>
        /// Gets the config file descriptors.
        /// </summary>
        public List<ConfigurationFileDescriptor> ConfigFileDescriptors { get; }


        /// <summary>
        /// Converts an object content to its string representation.
        /// </summary>
        /// <returns>
        /// A string representation of the object.
        /// </returns>
        public string ToLogMessageInternal()
        {
            // Interpolating a List prints its type name, not the descriptors.
            return $"ConfigFileDescriptors: {this.ConfigFileDescriptors}";
        }
    }

    /// <summary>
    /// Provides extensions for configuration file request object.
    /// </summary>
    public static class ConfigurationFileRequestExtensions
    {
        /// <summary>
        /// Asserts the request content.
        /// </summary>
        /// <param name="request">
        /// Request object.
        /// </param>
        [DebuggerStepThrough]
        public static void Assert(this ConfigurationFileRequest request)
        {
            Assertion.NotNull(request, () => request);
            // A null descriptor list throws NullReferenceException rather than an assertion; an
            // empty list passes.
            foreach (ConfigurationFileDescriptor item in request.ConfigFileDescriptors)
            {
                Assertion.IsTrue(File.Exists(item.ConfigurationFile), $"Configuration file {item.ConfigurationFile} does not exist.");
                foreach (var node in item.Nodes)
                {
                    // Every node key and value must be non-blank, so a setting cannot be cleared
                    // to an empty value through this request.
                    Assertion.NotNullOrWhiteSpace(node.Key, () => node.Key);
                    Assertion.NotNullOrWhiteSpace(node.Value, () => node.Value);
                }
            }
        }
    }
}

/*
 * Wraps a ConfigFileProxyRepository so that each operation on a configuration file runs either
 * directly or under impersonated network credentials, chosen by whether the file's descriptor
 * marks it as being on the local host. Each public method wraps its inner repository call in a
 * closure and passes it, with a description and the impersonation decision, to one of two
 * DoExecute overloads. Those overloads log which path they take, then run the closure through
 * VerboseExecution, inside ImpersonationManager.RunImpersonated for remote files. The constructor
 * builds the inner repository and the VerboseExecution from the same logger, so no outside code
 * shares them.
 */
using VelnoLin.Infrastructure.Advanced.Impersonation;
using VelnoLin.Infrastructure.Advanced.ShareManagement;
using VelnoLin.Infrastructure.Core.Credentials;
using VelnoLin.Business.Provisioning.VersionedConfiguration.ConfigFilePool;
using VelnoLin.Tools.Extensions.Logging.Contracts;
using System;
using System.Collections.Generic;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Proxies
{
    /// <summary>
    /// A <c>ConfigFileProxyRepository</c> decorator, adding impersonation capabilities to initial proxy repository.
    /// It takes into consideration the location of the configuration files and handles accordingly (beaware that impersonated mode is only for remote files).
    /// </summary>
    public class ImpersonationCapableConfigFileProxyRepository : IConfigFileProxyRepository
    {
        /// <summary>
        /// Applied to every remote-file call, and also interpolated into the log line written
        /// before each impersonated call.
        /// </summary>
        private readonly UserCredentials _impersonationUserCredentials;
        private readonly ConfigFileProxyRepository _innerConfigFileProxyRepository;
        private readonly ILogger _logger;
        private readonly VerboseExecution _verboseExecution;

        /// <summary>
        /// Creates a new <c>ImpersonationCapableConfigFileProxyRepository</c> instance.
        /// </summary>
        /// <param name="logger">A boilerplate <c>Logger</c> instance.</param>
        /// <param name="impersonationUserCredentials">The network user credentials to use for impersonation.</param>
        public ImpersonationCapableConfigFileProxyRepository(
            ILogger logger,
            UserCredentials impersonationUserCredentials)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _impersonationUserCredentials = impersonationUserCredentials
                                            ?? throw new ArgumentNullException(nameof(impersonationUserCredentials));
            // Built here rather than passed in, so all real file work goes through this private
            // instance, which gets the same logger as this wrapper.
            _innerConfigFileProxyRepository = new ConfigFileProxyRepository(logger);
            _verboseExecution = new VerboseExecution(logger);
        }

        /// <inheritdoc />
        public void CreateConfigFile(ConfigFileDescriptor configFileDescriptor, string configFileContent)
        {
            // The impersonation decision is computed before DoExecute runs, so a null descriptor
            // throws from IsImpersonationRequired before anything is logged.
            DoExecute(
                () => _innerConfigFileProxyRepository.CreateConfigFile(configFileDescriptor, configFileContent),
                "CreateConfigFile",
                IsImpersonationRequired(configFileDescriptor));
        }

        /// <inheritdoc />
        public bool ConfigFileExists(ConfigFileDescriptor configFileDescriptor)
        {
            return DoExecute(
                () => _innerConfigFileProxyRepository.ConfigFileExists(configFileDescriptor),
                "ConfigFileExists",
                IsImpersonationRequired(configFileDescriptor));
        }

        /// <inheritdoc />
        public void DeleteConfigFile(ConfigFileProxy configFileProxy)
        {
            // The descriptor is read from the proxy itself, so a null proxy throws here before any
            // logging or file access.
            DoExecute(
                () => _innerConfigFileProxyRepository.DeleteConfigFile(configFileProxy),
                "DeleteConfigFile",
                IsImpersonationRequired(configFileProxy.ConfigFileDescriptor));
        }

        /// <inheritdoc />
        public void PrepareOutputDirectory(ConfigFileDescriptor configFileDescriptor)
        {
            DoExecute(
                () => _innerConfigFileProxyRepository.PrepareOutputDirectory(configFileDescriptor),
                "PrepareOutputDirectory",
                IsImpersonationRequired(configFileDescriptor));
        }

        /// <inheritdoc />
        public ConfigFileProxy LoadConfigFileRepresentation(ConfigFileDescriptor configFileDescriptor)
        {
            return DoExecute(
                () => _innerConfigFileProxyRepository.LoadConfigFileRepresentation(configFileDescriptor),
                "LoadConfigFileRepresentation",
                IsImpersonationRequired(configFileDescriptor));
        }

        /// <inheritdoc />
        public void WriteConfigFileRepresentations(IEnumerable<ConfigFileProxy> configFileProxies)
        {
            // Each proxy gets its own decision and wrapper, so in a list mixing local and remote
            // files the local ones are written directly and each remote one gets its own
            // impersonated call. An exception from one write leaves the loop, and the proxies
            // after it are not written.
            foreach (var configFileProxy in configFileProxies)
                DoExecute(
                    () => DoWriteConfigFileRepresentation(configFileProxy),
                    "WriteConfigFileRepresentations",
                    IsImpersonationRequired(configFileProxy.ConfigFileDescriptor));
        }

        /// <inheritdoc />
        public void WriteConfigFileRepresentation(ConfigFileProxy configFileProxy)
        {
            // Passes the same description as the batch method, so the log lines for single and
            // batch writes look the same.
            DoExecute(
                () => DoWriteConfigFileRepresentation(configFileProxy),
                "WriteConfigFileRepresentations",
                IsImpersonationRequired(configFileProxy.ConfigFileDescriptor));
        }



        /// <summary>
        /// Overload for operations with no result; the impersonated branch returns early so the
        /// direct call below it never runs as well.
        /// </summary>
        private void DoExecute(Action action, string actionDescription, bool isImpersonationRequired)
        {
            if (isImpersonationRequired)
            {
                LogImpersonatedCallInfo("action", actionDescription);
                // The NewCredentials logon type, used as in the Windows LogonUser API, applies the
                // credentials to outbound network access, which suits its use only for files that
                // are not local.
                ImpersonationManager.RunImpersonated(_impersonationUserCredentials,
                    () => _verboseExecution.DoExecute(action, actionDescription),
                    LogonType.NewCredentials,
                    LogonProvider.WinNT50);
                return;
            }
            LogDirectCallInfo("action", actionDescription);
            _verboseExecution.DoExecute(action, actionDescription);
        }

        /// <summary>
        /// Same flow as the void overload, but the closure's result is carried back out of the
        /// impersonated scope to the caller.
        /// </summary>
        private T DoExecute<T>(Func<T> func, string actionDescription, bool isImpersonationRequired)
        {
            if (isImpersonationRequired)
            {
                LogImpersonatedCallInfo("func", actionDescription);
                return ImpersonationManager.RunImpersonated(_impersonationUserCredentials,
                    () => _verboseExecution.DoExecute(func, actionDescription),
                    LogonType.NewCredentials,
                    LogonProvider.WinNT50);
            }
            LogDirectCallInfo("func", actionDescription);
            return _verboseExecution.DoExecute(func, actionDescription);
        }

        /// <summary>
        /// Kept as a named method so the single and batch write paths wrap the same inner call.
        /// </summary>
        private void DoWriteConfigFileRepresentation(ConfigFileProxy configFileProxy)
        {
            _innerConfigFileProxyRepository.WriteConfigFileRepresentation(configFileProxy);
        }

        /// <summary>
        /// Any descriptor whose FileIsOnLocalHost is false needs impersonation; for example, a
        /// false value gives true here and takes the RunImpersonated path.
        /// </summary>
        private bool IsImpersonationRequired(ConfigFileDescriptor configFileDescriptor)
        {
            return !configFileDescriptor.FileIsOnLocalHost;
        }

        /// <summary>
        /// callType is "action" or "func", which tells the reader of the log which DoExecute
        /// overload made the call.
        /// </summary>
        private void LogImpersonatedCallInfo(string callType, string description)
        {
            _logger.Info($"Calling {callType} '{description}' under impersonated network credentials '{_impersonationUserCredentials}'.");
        }

        private void LogDirectCallInfo(string callType, string funcDescription)
        {
            _logger.Info($"Calling {callType} '{funcDescription}' directly.");
        }
    }
}

/*
 * Reads and writes the TCP network settings of one named SQL Server instance in the LocalMachine
 * registry. The constructor fixes the registry view from the OS bitness and defers the lookup of
 * the instance ID until a path first needs it. Port reads and static-port writes cover four paths:
 * two under the instance name and two under the instance ID's IPAll key. The Enabled flag is read
 * and written only under the instance ID. Read errors raise
 * SqlServerInstanceConfigurationInfoNotFoundException, and write errors that carry a message raise
 * SqlServerInstanceConfigurationModificationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using VelnoLin.Infrastructure.Core.WindowsRegistry;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    internal class SqlServerRegistryHandler
    {
        private readonly string _hiveFriendlyName;
        /// <summary>
        /// Resolved on first access of Value. With Lazy's default thread-safety mode, an exception
        /// from GetInstanceId is cached and rethrown on later accesses.
        /// </summary>
        private readonly Lazy<string> _instanceIdProvider;
        private readonly string _instanceName;
        private readonly RegistryView _registryView;

        public SqlServerRegistryHandler(string instanceName)
        {
            _instanceName = instanceName ?? throw new ArgumentNullException(nameof(instanceName));
            _hiveFriendlyName = GetHiveFriendlyName();
            _registryView = DoGetRegistryView();
            // Deferred so that building the handler reads nothing from the registry. Methods that
            // use only instance-name paths never trigger the lookup.
            _instanceIdProvider = new Lazy<string>(GetInstanceId);
        }

        private static string GetHiveFriendlyName()
        {
            return Environment.Is64BitOperatingSystem ? "64bit" : "32bit";
        }

        public void EnableTcp()
        {
            EnableTcpInternal();
        }

        public bool IsTcpEnabled()
        {
            return InternalIsTcpEnabled();
        }

        private bool InternalIsTcpEnabled()
        {
            // Any stored value other than 1 counts as disabled. A missing value throws from
            // DoGetRegistryIntValue instead of returning false.
            return DoGetRegistryIntValue(GetTcpEnabledKeyPath()) == 1;
        }

        public void SetStaticTcpPort(string port)
        {
            // Writes run one at a time in the order yielded. A throw stops the loop, but writes
            // that already succeeded stay in place.
            ModifyRegistry(DoGetStaticTcpRegistryModificationInfos(port), _registryView);
        }

        public IEnumerable<int> GetUsedTcpPorts()
        {
            // ToArray runs the registry reads now rather than on enumeration. For example, TcpPort
            // "1433" together with IPAll TcpPort "1433,1434" gives [1433, 1434].
            return DoGetUsedTcpPorts().Distinct().ToArray();
        }

        public static IEnumerable<string> GetLocalSqlServerInstanceNames()
        {
            const string registryPath = @"SOFTWARE\Microsoft\Microsoft SQL Server\InstalledInstances";
            var registryView = DoGetRegistryView();

            // A missing value or parent key yields an empty sequence. Only a non-empty error
            // message throws.
            var value = RegistryHandler.ReadValue<string[]>(RegistryHive.LocalMachine, registryView, registryPath,
                out var valueNotFound, out var parentKeyNotFound, out var errorMessage);

            if (valueNotFound || parentKeyNotFound)
                return Enumerable.Empty<string>();

            if (!string.IsNullOrEmpty(errorMessage))
                throw new SqlServerInstanceConfigurationInfoNotFoundException($"Retrieving {registryPath} from hive '{GetHiveFriendlyName()}' failed. {errorMessage}");

            return value;
        }

        /// <summary>
        /// An iterator, so nothing runs until it is enumerated. If the Enabled value is missing,
        /// the exception surfaces on the first MoveNext. Empty and non-numeric entries are skipped,
        /// so "1433,,abc,1500" yields 1433 and 1500.
        /// </summary>
        public IEnumerable<int> DoGetUsedTcpPorts()
        {
            if (!InternalIsTcpEnabled())
                yield break;

            foreach (var tcpRegistryPathInfo in DoGetTcpRegistryPathInfos())
            {
                var tcpPortRegistryRawValue = DoTryGetRegistryStringValue(tcpRegistryPathInfo);

                if (string.IsNullOrWhiteSpace(tcpPortRegistryRawValue))
                    continue;

                var tcpPorts = tcpPortRegistryRawValue.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);

                for (var i = 0; i < tcpPorts.Length; i++)
                {
                    if (!int.TryParse(tcpPorts[i], out var tcpPort))
                        continue;

                    yield return tcpPort;
                }
            }
        }

        private static RegistryView DoGetRegistryView()
        {
            return Environment.Is64BitOperatingSystem
                ? RegistryView.Registry64
                : RegistryView.Registry32;
        }

        private static void ModifyRegistry(IEnumerable<(string Path, object NewValue)> keyValueCombinations,
            RegistryView registryView)
        {
            foreach (var (path, newValue) in keyValueCombinations)
            {
                RegistryHandler.WriteValue(RegistryHive.LocalMachine, registryView, path, newValue,
                    out var successful, out var errorMessage);

                if (!successful && !string.IsNullOrWhiteSpace(errorMessage))
                    throw new SqlServerInstanceConfigurationModificationException(errorMessage);
            }
        }

        /// <summary>
        /// sectionPath is either the instance name or the instance ID. For example, ("X",
        /// @"IPAll\TcpPort") gives ...\Microsoft SQL
        /// Server\X\MSSQLServer\SuperSocketNetLib\Tcp\IPAll\TcpPort.
        /// </summary>
        private string BuildRegistrySubPathFor(string sectionPath, string subPath)
        {
            return $@"SOFTWARE\Microsoft\Microsoft SQL Server\{sectionPath}\MSSQLServer\SuperSocketNetLib\Tcp\{subPath}";
        }

        /// <summary>
        /// Returns null when the value or its parent key is missing, which lets callers skip that
        /// path. It throws only when the handler reports an error message.
        /// </summary>
        private string DoTryGetRegistryStringValue(string registryPath)
        {
            var result = RegistryHandler.ReadStringValue(RegistryHive.LocalMachine, _registryView, registryPath,
                out var valueNotFound, out var parentKeyNotFound, out var errorMessage);

            if (valueNotFound || parentKeyNotFound)
                return null;

            if (!string.IsNullOrEmpty(errorMessage))
                throw new SqlServerInstanceConfigurationInfoNotFoundException($"Retrieving {registryPath} from hive '{_hiveFriendlyName}' failed. {errorMessage}");

            return result;
        }

        /// <summary>
        /// Stricter than the string read: a missing value or key, a null value, or any error
        /// message each throws, so a return always carries a real integer.
        /// </summary>
        private int DoGetRegistryIntValue(string registryPath)
        {
            var value = RegistryHandler.ReadIntValue(RegistryHive.LocalMachine, _registryView, registryPath,
                out var valueNotFound, out var parentKeyNotFound, out var errorMessage);

            if (string.IsNullOrEmpty(errorMessage))
            {
                if (valueNotFound || parentKeyNotFound)
                    throw new SqlServerInstanceConfigurationInfoNotFoundException($"Retrieving {registryPath} from hive '{_hiveFriendlyName}' failed. Parent key not found. {errorMessage}");

                if (value != null)
                    return value.Value;

                throw new SqlServerInstanceConfigurationInfoNotFoundException($"Retrieving {registryPath} from hive '{_hiveFriendlyName}' failed. Value was not found,");
            }

            throw new SqlServerInstanceConfigurationInfoNotFoundException($"Retrieving {registryPath} from hive '{_hiveFriendlyName}' failed. {errorMessage}");
        }

        /// <summary>
        /// The port goes to TcpPort, and TcpDynamicPorts is set to an empty string, first under the
        /// instance name and then under the instance ID. The instance ID is resolved only when the
        /// third item is produced, so if that lookup fails, the first two writes have already been
        /// made.
        /// </summary>
        private IEnumerable<(string path, object value)> DoGetStaticTcpRegistryModificationInfos(string port)
        {
            yield return (BuildRegistrySubPathFor(_instanceName, @"TcpPort"), port);

            yield return (BuildRegistrySubPathFor(_instanceName, @"TcpDynamicPorts"), string.Empty);

            yield return (BuildRegistrySubPathFor(_instanceIdProvider.Value, @"IPAll\TcpPort"), port);

            yield return (BuildRegistrySubPathFor(_instanceIdProvider.Value, @"IPAll\TcpDynamicPorts"), string.Empty);
        }

        /// <summary>
        /// The same four paths, in the same order, as the static-port writes. Reading the last two
        /// forces the instance ID lookup.
        /// </summary>
        private IEnumerable<string> DoGetTcpRegistryPathInfos()
        {
            yield return BuildRegistrySubPathFor(_instanceName, @"TcpPort");

            yield return BuildRegistrySubPathFor(_instanceName, @"TcpDynamicPorts");

            yield return BuildRegistrySubPathFor(_instanceIdProvider.Value, @"IPAll\TcpPort");

            yield return BuildRegistrySubPathFor(_instanceIdProvider.Value, @"IPAll\TcpDynamicPorts");
        }

        /// <summary>
        /// Stores the integer 1, the value that InternalIsTcpEnabled treats as enabled. A failed
        /// write with an empty message does not throw.
        /// </summary>
        private void EnableTcpInternal()
        {
            var tcpEnabledRegistryPath = GetTcpEnabledKeyPath();

            RegistryHandler.WriteValue(RegistryHive.LocalMachine, _registryView, tcpEnabledRegistryPath, 1,
                out var successful, out var errorMessage);

            if (!successful && !string.IsNullOrWhiteSpace(errorMessage))
                throw new SqlServerInstanceConfigurationModificationException(errorMessage);
        }

        private string GetInstanceId()
        {
            return GetInstanceIdFromInstanceName(_instanceName);
        }

        /// <summary>
        /// Reads the value at Instance Names\SQL\{instanceName} in the handler's registry view. A
        /// missing key or value, an empty or whitespace ID, or an error message each throws.
        /// </summary>
        private string GetInstanceIdFromInstanceName(string instanceName)
        {
            const string instanceNamesRegistrySubPath = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL";

            var registryPath = $@"{instanceNamesRegistrySubPath}\{instanceName}";

            var instanceId = RegistryHandler.ReadStringValue(RegistryHive.LocalMachine, _registryView, registryPath,
                out var valueNotFound, out var parentKeyNotFound, out var errorMessage);

            if (string.IsNullOrEmpty(errorMessage))
            {
                if (valueNotFound || parentKeyNotFound)
                    throw new SqlServerInstanceConfigurationInfoNotFoundException($"Retrieving {_hiveFriendlyName} instance ID from instance name '{instanceName}' failed. Parent key not found. {errorMessage}");

                if (!string.IsNullOrWhiteSpace(instanceId))
                    return instanceId;

                throw new SqlServerInstanceConfigurationInfoNotFoundException($"Retrieving {_hiveFriendlyName} instance ID from instance name '{instanceName}' failed. Instance ID is empty.");
            }

            throw new SqlServerInstanceConfigurationInfoNotFoundException($"Retrieving {_hiveFriendlyName} instance ID from instance name '{instanceName}' failed. {errorMessage}");
        }

        /// <summary>
        /// The flag lives under the instance ID section, not the instance name. Calling this
        /// triggers the lazy ID lookup.
        /// </summary>
        private string GetTcpEnabledKeyPath()
        {
            return BuildRegistrySubPathFor(_instanceIdProvider.Value, @"Enabled");
        }
    }
}

/*
 * Works out how a database transfer relates to the local machine, judging whether the source and
 * target servers are this workstation, a remote host, or the same remote host. The constructor
 * compares the two server names and the machine name, case-insensitively, and turns the three
 * results into five scenario descriptors, each carrying a precomputed true or false match.
 * DetermineDatabaseTransferScenario then returns the one descriptor whose match is true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// A recognizer for determining a specific kind of transfer scenario.
    /// </summary>
    public class DatabaseTransferScenarioRecognizer
    {
        /// <summary>
        /// Each descriptor's Expr is fixed when the constructor runs, so a renamed machine or
        /// changed server names need a new recognizer.
        /// </summary>
        private readonly List<DatabaseTransferScenarioDescriptor> _rules;

        /// <summary>
        /// Initializes a new instance of <see cref="DatabaseTransferScenarioRecognizer"/>.
        /// </summary>
        /// <param name="sourceServerName">The source server name.</param>
        /// <param name="targetServerName">The target server name.</param>
        public DatabaseTransferScenarioRecognizer(string sourceServerName, string targetServerName)
        {
            // Null or empty names are rejected here, before any comparison against the machine
            // name.
            Assertion.NotNullOrEmpty(() => sourceServerName);
            Assertion.NotNullOrEmpty(() => targetServerName);

            // The local machine name is read once, so every flag below reflects the host at
            // construction time.
            var workStationName = Environment.MachineName;
            // The three flags together pick one rule: for example, source "DB01", target "db01",
            // machine "WS1" gives equal names but neither matching the machine, so only
            // RemoteEquals is true.
            var sourceEqualsTargetServerName = string.Equals(sourceServerName, targetServerName, StringComparison.InvariantCultureIgnoreCase);
            var sourceServerNameEqualsWorkStation = string.Equals(sourceServerName, workStationName, StringComparison.InvariantCultureIgnoreCase);
            var workStationEqualsTargetServerName = string.Equals(workStationName, targetServerName, StringComparison.InvariantCultureIgnoreCase);

            // Order does not matter for matching because the lookup requires exactly one true Expr
            // rather than the first one.
            _rules = new List<DatabaseTransferScenarioDescriptor>
            {
                new DatabaseTransferScenarioDescriptor
                {
                    // Local needs all three names equal, while the source matching the machine
                    // with a different target falls to LocalToRemote.
                    Scenario = DatabaseTransferScenario.Local,
                    Expr = sourceEqualsTargetServerName & sourceServerNameEqualsWorkStation & workStationEqualsTargetServerName,
                    IsRemoteSourceServer = false,
                    IsRemoteTargetServer = false,
                    RemoteSourceServerEqualsRemoteTargetServer = false
                },

                new DatabaseTransferScenarioDescriptor
                {
                    Scenario = DatabaseTransferScenario.LocalToRemote,
                    Expr = sourceServerNameEqualsWorkStation && !workStationEqualsTargetServerName,
                    IsRemoteSourceServer = false,
                    IsRemoteTargetServer = true,
                    RemoteSourceServerEqualsRemoteTargetServer = false
                },

                new DatabaseTransferScenarioDescriptor
                {
                    Scenario = DatabaseTransferScenario.RemoteToRemote,
                    Expr = !sourceServerNameEqualsWorkStation && !workStationEqualsTargetServerName && !sourceEqualsTargetServerName,
                    IsRemoteSourceServer = true,
                    IsRemoteTargetServer = true,
                    RemoteSourceServerEqualsRemoteTargetServer = false
                },

                new DatabaseTransferScenarioDescriptor
                {
                    Scenario = DatabaseTransferScenario.RemoteEquals,
                    Expr = (!sourceServerNameEqualsWorkStation && !workStationEqualsTargetServerName) & sourceEqualsTargetServerName,
                    IsRemoteSourceServer = true,
                    IsRemoteTargetServer = true,
                    RemoteSourceServerEqualsRemoteTargetServer = true
                },

                new DatabaseTransferScenarioDescriptor
                {
                    Scenario = DatabaseTransferScenario.RemoteToLocal,
                    Expr = !sourceServerNameEqualsWorkStation & workStationEqualsTargetServerName & !sourceEqualsTargetServerName,
                    IsRemoteSourceServer = true,
                    IsRemoteTargetServer = false,
                    RemoteSourceServerEqualsRemoteTargetServer = false
                }
            };
        }

        /// <summary>
        /// Determines a database transfer scenario descriptor depending on the
        /// internal rule set.
        /// </summary>
        /// <returns>An instance of <see cref="DatabaseTransferScenarioDescriptor"/>.</returns>
        public DatabaseTransferScenarioDescriptor DetermineDatabaseTransferScenario()
        {
            try
            {
                // Single throws when no rule or more than one rule is true.
                return _rules.Single(x => x.Expr);
            }
            catch (Exception)
            {
                // Any exception, including a failed match, is turned into the descriptor type's
                // default value, so callers must check for it.
                return default(DatabaseTransferScenarioDescriptor);
            }
        }
    }
}

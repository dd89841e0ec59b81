using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VelnoLin.Infrastructure.Core.Assertions;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    /// <summary>
    /// A generator for database upgrade versions derived from a given
    /// source version and a given target version.
    /// </summary>
    public class DatabaseUpgradeVersionGenerator
    {
        /// <summary>
        /// Both versions are parsed once in the constructor, so a malformed string fails at
        /// construction, not in Generate.
        /// </summary>
        private readonly Version _sourceVersion;
        private readonly Version _targetVersion;

        /// <summary>
        /// Initializes a new instance of <see cref="DatabaseUpgradeVersionGenerator"/>.
        /// </summary>
        /// <param name="sourceVersion">The source version represented as a <see cref="System.String"/>.</param>
        /// <param name="targetVersion">The target version represented as a <see cref="System.String"/>.</param>
        public DatabaseUpgradeVersionGenerator(string sourceVersion, string targetVersion)
        {
            Assertion.NotNullOrWhiteSpace(() => sourceVersion);
            Assertion.NotNullOrWhiteSpace(() => targetVersion);

            // Version needs at least major and minor, as in "1.2", so ToString(2) below always has
            // two parts to print.
            _sourceVersion = new Version(sourceVersion);
            _targetVersion = new Version(targetVersion);
        }

        /// <summary>
        /// Generates an enumerator of database upgrade versions which are
        /// derived from a given source version and a given target version.
        /// </summary>
        /// <returns>An <see cref="IEnumerable&lt;String&gt;"/>.</returns>
        public IEnumerable<string> Generate()
        {
            // Each step from the incremental generator becomes one script file name. The name uses
            // invariant culture, so it does not depend on the machine's locale.
            return
                new IncrementalVersionGenerator(_sourceVersion, _targetVersion)
                    .Generate()
                        .Select(v =>
                            string.Format(
                                CultureInfo.InvariantCulture,
                                "Upgrade_{0}_{1}.sql",
                                _sourceVersion.Major == 0
                                    ? v.SourceVersion.ToString()
                                    : v.SourceVersion.ToString(2),
                                v.TargetVersion.ToString(2)));
        }
    }
}

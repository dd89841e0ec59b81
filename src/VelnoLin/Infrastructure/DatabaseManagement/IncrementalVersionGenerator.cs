/*
 * Splits an upgrade from a source version to a target version into consecutive one-minor-step
 * descriptors, each holding a from and a to version. A source with major 0 instead yields one
 * direct step to the target.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Infrastructure.DatabaseManagement
{
    partial class IncrementalVersionGenerator
    {
        private readonly Version _sourceVersion;
        private readonly Version _targetVersion;

        public IncrementalVersionGenerator(Version sourceVersion, Version targetVersion)
        {
            _sourceVersion = sourceVersion;
            _targetVersion = targetVersion;
        }

        public IEnumerable<IncrementalVersionDescriptor> Generate()
        {
            // A major-0 source may move to any target major; any other source must share the
            // target's major.
            if (_sourceVersion.Major != 0 && _sourceVersion.Major != _targetVersion.Major)
            {
                throw new NotSupportedException(String.Format("IncrementalVersionGenerator only supports version generation for same major versions. SourceMajorVersion = '{0}' <> 'TargetMajorVersion = '{1}'", _sourceVersion.Major, _targetVersion.Major));
            }

            // Builds a major.minor version only, so build and revision parts are dropped from the
            // generated versions.
            Func<Version, int, Version> increaseFunc = (v, i) => new Version(v.Major, v.Minor + i);
            
            if (_sourceVersion.Major != 0)
            {
               // The count is the minor difference: source 2.3 and target 2.6 give 2.3→2.4,
               // 2.4→2.5, 2.5→2.6. Equal minors give an empty sequence, and a lower target minor
               // makes Repeat throw ArgumentOutOfRangeException.
               return System.Linq.Enumerable.Repeat(_sourceVersion, _targetVersion.Minor - _sourceVersion.Minor)
                    .Select((v, i) => new IncrementalVersionDescriptor(increaseFunc(v, i), increaseFunc(v, i + 1)));
            }
               
            else
            {
                return new[]
                {
                    new IncrementalVersionDescriptor(_sourceVersion, _targetVersion)
                };
            }
        }

        public partial class IncrementalVersionDescriptor
        {
            public IncrementalVersionDescriptor(Version sourceVersion, Version targetVersion)
            {
                SourceVersion = sourceVersion;
                TargetVersion = targetVersion;
            }

            public Version SourceVersion { get; private set; }
            public Version TargetVersion { get; private set; }
        }
    }
}

using VelnoLin.Business.Provisioning.VersionedConfiguration.Migration;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Substitutions
{
    /// <summary>
    /// Provides extensions methods for the <see cref="TextSubstitutionEngine"/>.
    /// </summary>
    public static class TextSubstitutionEngineExtensions
    {
        /// <summary>
        /// Transforms the enumerable set of <see cref="TextSubstitutionEngine"/> instances into a set of <see cref="ConfigFileMigrationParameter" /> instances.
        /// </summary>
        /// <param name="substitutionEngine">The substitution engine.</param>
        /// <returns></returns>
        public static IEnumerable<ConfigFileMigrationParameter> ToConfigFileMigrationParameter(this TextSubstitutionEngine substitutionEngine)
        {
            // Inherits the deferred evaluation, so each enumeration of the returned parameters
            // invokes the generators again.
            return substitutionEngine.ProvideResolvedSubstitutionRules()
                                     .Select(rule => new ConfigFileMigrationParameter { ParameterIdentifier = rule.Key, ParameterValue = rule.Value });
        }
    }
}

/*
 * Loads every migration rule under a rule directory, groups the rules by the config file they
 * target, and registers each group with the engine sorted by ascending ValidForVersion. The same
 * engine instance is returned, so the call can be chained.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VelnoLin.Business.Provisioning.VersionedConfiguration.Migration;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Migration
{
    public static class ConfigFileMigrationEngineConfigurator
    {
        public static async Task<ConfigFileMigrationEngine> ConfigureEngineAsync(this ConfigFileMigrationEngine engine, string ruleDirectory, ConfigFileMigrationRuleRepository repository, CancellationToken cancellationToken)
        {
            var orderedRules = (await repository.LoadConfigFileMigrationRulesAsync(ruleDirectory, cancellationToken).ConfigureAwait(false))
                                            .GroupBy(x => x.ConfigFileName);

            foreach (var groupedRules in orderedRules)
            {
                string configFileName = groupedRules.Key;
                // OrderBy uses Version's numeric per-component comparison, so 2.0, 1.10, 1.5
                // become 1.5, 1.10, 2.0; ties keep repository order.
                List<ConfigFileMigrationRule> rulesOrderedByApplicableVersion = groupedRules.OrderBy(x => x.ValidForVersion).ToList();
                engine.AddMigrationRule(configFileName, rulesOrderedByApplicableVersion);
            }
            
            return engine;
        }
    }
}

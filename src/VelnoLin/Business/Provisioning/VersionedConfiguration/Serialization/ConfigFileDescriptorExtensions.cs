/*
 * Converts deserialized descriptor DTOs into ConfigFileDescriptor objects, running root, path and
 * file name through the substitution engine and parsing the since-version text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Provisioning.VersionedConfiguration.ConfigFilePool;
using VelnoLin.Business.Provisioning.VersionedConfiguration.Substitutions;

namespace VelnoLin.Business.Provisioning.VersionedConfiguration.Serialization
{
    public static class ConfigFileDescriptorExtensions
    {
        public static IEnumerable<ConfigFileDescriptor> ToManagedConfigFiles(this IEnumerable<ConfigFileDescriptorDto> configFileDescriptors, TextSubstitutionEngine substitutionEngine)
        {
            if (configFileDescriptors == null) throw new ArgumentNullException(nameof(configFileDescriptors));

            // ToArray converts eagerly, so substitution or version parse errors throw here, not
            // when the caller enumerates.
            return configFileDescriptors
                .Select(dto => new ConfigFileDescriptor(
                                    substitutionEngine.GetSubstitutedTextContent(dto.ConfigFileRoot),
                                    substitutionEngine.GetSubstitutedTextContent(dto.ConfigFilePath),
                                    substitutionEngine.GetSubstitutedTextContent(dto.ConfigFileName),
                                    new Version(dto.SinceVersion),
                                    dto.CreateIfMissing))
                .ToArray();
        }
    }
}

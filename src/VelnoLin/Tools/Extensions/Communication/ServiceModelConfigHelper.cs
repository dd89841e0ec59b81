/*
 * Reads the WCF service model section of the executable's own configuration once, at construction,
 * and builds binding instances from every named configured binding whose name begins with a given
 * prefix, compared case-insensitively. Each match is instantiated from its collection's binding
 * type and then configured from its element. Finding no match raises an exception instead of
 * returning an empty list.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using VelnoLin.Tools.Exceptions;

namespace VelnoLin.Tools.Extensions.Communication
{
    public class ServiceModelConfigHelper
    {
        private readonly ServiceModelSectionGroup _sectionGroup;

        public ServiceModelConfigHelper()
        {
            _sectionGroup = ServiceModelSectionGroup.GetSectionGroup(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None));
        }

        public ServiceModelSectionGroup SectionGroup => _sectionGroup;

        public IEnumerable<Binding> CreateBindingsFromConfiguration(string bindingNamePrefix)
        {
            // Unnamed bindings are skipped; for example, prefix "Tcp" matches "tcpSecure" because
            // both names are lowercased before comparing.
            var result = SectionGroup.Bindings.BindingCollections.
                SelectMany(bindingCollectionElement => bindingCollectionElement.ConfiguredBindings
                    .Where(bindingConfigurationElement => !String.IsNullOrWhiteSpace(bindingConfigurationElement.Name))
                    .Where(bindingConfigurationElement => bindingConfigurationElement.Name.ToLower().StartsWith(bindingNamePrefix.ToLower()))
                    .Select(bindingElement =>
                    {
                        var binding = (Binding)Activator.CreateInstance(bindingCollectionElement.BindingType);
                        bindingElement.ApplyConfiguration(binding);
                        return binding;
                    })
                ).ToList();

            // ToList has already forced every binding to be created, so this check sees the real
            // result count.
            if (result.Count == 0)
            {
                throw new FenterixElementNotFoundException($"No WCF binding with prefix '{bindingNamePrefix}' was found in the app.config file.");
            }

            return result;
        }
    }
}

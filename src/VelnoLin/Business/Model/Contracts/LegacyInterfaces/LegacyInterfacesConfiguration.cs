/*
 * Holds which legacy interfaces are switched on and which are switched off. Both lists are created
 * lazily, so they are never null when read. The default configuration puts every enum value into
 * the enabled list and leaves the disabled list empty.
 */
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace VelnoLin.Business.Model.Contracts.LegacyInterfaces
{
    public partial class LegacyInterfacesConfiguration : IVersionableConfiguration
    {
        private List<LegacyInterfaces> _enabledInterfaces;
        private List<LegacyInterfaces> _disabledInterfaces;

        public List<LegacyInterfaces> EnabledInterfaces
        {
            // Reading creates and keeps an empty list whenever the field is null, even after null
            // was assigned, so callers can add items without a null check.
            get => _enabledInterfaces ?? (_enabledInterfaces = new List<LegacyInterfaces>());
            set => _enabledInterfaces = value;
        }

        public List<LegacyInterfaces> DisabledInterfaces
        {
            get => _disabledInterfaces ?? (_disabledInterfaces = new List<LegacyInterfaces>());
            set => _disabledInterfaces = value;
        }

        public string TypeIdentifier => "LegacyInterfacesConfiguration";

        /// <summary>
        /// The interfaces that a new installation offers: every legacy interface.
        /// </summary>
        public IEnumerable<LegacyInterfaces> DefaultInterfaces() => (LegacyInterfaces[])System.Enum.GetValues(typeof(LegacyInterfaces));

        public static LegacyInterfacesConfiguration CreateDefaultConfiguration()
        {
            var configuration = new LegacyInterfacesConfiguration();
            configuration.EnabledInterfaces.AddRange(configuration.DefaultInterfaces());
            
            return configuration;
        }
    }
}

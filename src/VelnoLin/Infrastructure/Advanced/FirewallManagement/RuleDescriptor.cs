/*
 * Holds the settings shared by firewall rules: name, description, enabled state, whether traffic
 * is allowed, direction and interface type. Subclasses such as PortRuleDescriptor add their own
 * fields and begin their ToString text with this one.
 */
namespace VelnoLin.Infrastructure.Advanced.FirewallManagement
{
    public abstract class RuleDescriptor
    {
        private string _name;
        private string _description;
        /// <summary>
        /// Set in the constructor rather than by field defaults, so all three flags start true.
        /// </summary>
        private bool _isEnabled;
        private bool _allowTraffic;
        private bool _isInbound;
        private InterfaceType _interfaceType;

        /// <summary>
        /// A new rule is enabled, allows traffic, is inbound and uses InterfaceType.All. Name and
        /// Description stay null until set.
        /// </summary>
        protected RuleDescriptor()
        {
            IsEnabled = true;
            AllowTraffic = true;
            IsInbound = true;
            InterfaceType = InterfaceType.All;
        }

        public string Name {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public string Description {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }
        
        public bool IsEnabled {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
            }
        }

        public bool AllowTraffic {
            get
            {
                return _allowTraffic;
            }
            set
            {
                _allowTraffic = value;
            }
        }

        public bool IsInbound {
            get
            {
                return _isInbound;
            }
            set
            {
                _isInbound = value;
            }
        }

        public InterfaceType InterfaceType {
            get
            {
                return _interfaceType;
            }
            set
            {
                _interfaceType = value;
            }
        }

        /// <summary>
        /// Formats every setting as quoted text. A null Name or Description appears as empty
        /// quotes, for example "Name: ''."
        /// </summary>
        public override string ToString()
        {
            return string.Format("Name: '{0}'. Description: '{1}'. IsEnabled: '{2}'. AllowTraffic: '{3}'. IsInbound: '{4}'. InterfaceType: '{5}'.", Name, Description, IsEnabled, AllowTraffic, IsInbound, InterfaceType);
        }
    }
}

/*
 * Describes a port-based firewall rule by adding a protocol and local and remote port sets to the
 * settings inherited from RuleDescriptor. The properties only store values;
 * PortRuleDescriptorExtensions.Assert checks for a name and local ports.
 */
namespace VelnoLin.Infrastructure.Advanced.FirewallManagement
{
    public class PortRuleDescriptor : RuleDescriptor
    {
        private Protocol _protocol;
        private PortDescriptor _localPorts;
        private PortDescriptor _remotePorts;

        public Protocol Protocol {
            get
            {
                return _protocol;
            }
            set
            {
                _protocol = value;
            }
        }

        public PortDescriptor LocalPorts {
            get
            {
                return _localPorts;
            }
            set
            {
                _localPorts = value;
            }
        }

        public PortDescriptor RemotePorts {
            get
            {
                return _remotePorts;
            }
            set
            {
                _remotePorts = value;
            }
        }

        /// <summary>
        /// Appends to the base text. A null port descriptor formats as empty quotes, and an empty
        /// one as '*'.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} Protocol: '{1}'. LocalPorts: '{2}'. RemotePorts: '{3}'.", base.ToString(), Protocol, LocalPorts, RemotePorts);
        }
    }
}

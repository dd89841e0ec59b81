// A plain stand-in for NetFwTypeLib, the COM interop of the Windows Firewall (HNetCfg.FwPolicy2, HNetCfg.FWRule),
// written from its callers in this tree: the interfaces and enumerations that they use, with the values of the
// Windows API. It does no firewall work: the interfaces are not COM imports, so an object made from the ProgIDs
// cannot be cast to them and the callers report the failure as they do for any firewall error.
namespace NetFwTypeLib
{
    using System.Collections;
    using System.Collections.Generic;

    public enum NET_FW_ACTION_
    {
        NET_FW_ACTION_BLOCK = 0,
        NET_FW_ACTION_ALLOW = 1,
        NET_FW_ACTION_MAX = 2,
    }

    public enum NET_FW_RULE_DIRECTION_
    {
        NET_FW_RULE_DIR_IN = 1,
        NET_FW_RULE_DIR_OUT = 2,
        NET_FW_RULE_DIR_MAX = 3,
    }

    public enum NET_FW_PROFILE_TYPE2_
    {
        NET_FW_PROFILE2_DOMAIN = 1,
        NET_FW_PROFILE2_PRIVATE = 2,
        NET_FW_PROFILE2_PUBLIC = 4,
    }

    public enum NET_FW_IP_PROTOCOL_
    {
        NET_FW_IP_PROTOCOL_TCP = 6,
        NET_FW_IP_PROTOCOL_UDP = 17,
        NET_FW_IP_PROTOCOL_ANY = 256,
    }

    public interface INetFwRule
    {
        string Name { get; set; }

        string Description { get; set; }

        bool Enabled { get; set; }

        NET_FW_RULE_DIRECTION_ Direction { get; set; }

        NET_FW_ACTION_ Action { get; set; }

        string InterfaceTypes { get; set; }

        int Protocol { get; set; }

        string LocalPorts { get; set; }

        string RemotePorts { get; set; }
    }

    public interface INetFwRules : IEnumerable
    {
        void Add(INetFwRule rule);

        void Remove(string name);
    }

    public interface INetFwPolicy2
    {
        INetFwRules Rules { get; }

        int CurrentProfileTypes { get; }

        IReadOnlyDictionary<NET_FW_PROFILE_TYPE2_, bool> FirewallEnabled { get; }
    }
}

namespace VelnoLin.Infrastructure.Advanced.FirewallManagement
{
    /// <summary>
    /// The IP protocol of a port rule.
    /// </summary>
    public enum Protocol
    {
        Tcp,
        Udp,
        Any
    }
}

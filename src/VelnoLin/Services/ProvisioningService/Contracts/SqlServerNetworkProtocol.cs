namespace VelnoLin.Services.ProvisioningService.Contracts
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Defines the SQL server network protocol.
    /// </summary>
    [DataContract]
    public enum SqlServerNetworkProtocol
    {
        /// <summary>
        /// Indicates TCP/IP.
        /// </summary>
        [EnumMember]
        Tcpip,

        /// <summary>
        /// Indicates TCP/IP Shared Memory.
        /// </summary>
        [EnumMember]
        TcpipSharedMemory,

        /// <summary>
        /// Indicates TCP/IP Named Pipes.
        /// </summary>
        [EnumMember]
        TcpipNamedPipes,

        /// <summary>
        /// Indicates TCP/Ip Shared Memory and Named Pipes.
        /// </summary>
        [EnumMember]
        TcpipSharedMemoryNamedPipes
    }
}

using System;
using System.Security.Principal;

namespace VelnoLin.Infrastructure.Advanced.WindowsUserManagement
{
    /// <summary>
    /// Holds only static well-known SIDs; it is abstract so it is never instantiated. The
    /// SecurityIdentifier fields are built from the strings during type initialization, so a
    /// malformed string would fail on first use of the type.
    /// </summary>
    public abstract class WindowsSecurityIdentifier
    {
        /// <summary>
        /// Security Identifier for Performance Monitor Users in Windows Machine
        /// </summary>
        public static readonly String PerformanceMonitorUsersSid = "S-1-5-32-558";

        /// <summary>
        /// Security Identifier for Performance Monitor Users in Windows Machine
        /// </summary>
        public static readonly SecurityIdentifier PerformanceMonitorUsersSecurityIdentifier =
            new SecurityIdentifier(PerformanceMonitorUsersSid);

        /// <summary>
        /// Security Identifier of World (aka. Everyone) in Windows
        /// </summary>
        public static readonly String WorldSid = "S-1-1-0";

        /// <summary>
        /// Security Identifier of World (aka. Everyone) in Windows
        /// </summary>
        public static readonly SecurityIdentifier WorldSecurityIdentifier = new SecurityIdentifier(WorldSid);
    }
}

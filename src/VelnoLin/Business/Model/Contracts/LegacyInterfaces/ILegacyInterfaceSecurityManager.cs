using VelnoLin.Business.Model.Contracts.Events;

namespace VelnoLin.Business.Model.Contracts.LegacyInterfaces
{
    /// <summary>
    /// Security manager to configure if a legacy interface is allowed or disabled for this installation.
    /// </summary>
    public interface ILegacyInterfaceSecurityManager
    {
        /// <summary>
        /// Checks if a defined legacy interface is enabled for this installation.
        /// </summary>
        /// <param name="legacyInterface">Identifier of the legacy interface to check.</param>
        /// <returns>True if the interface is enabled, False if the interface is disabled.</returns>
        bool IsEnabled(LegacyInterfaces legacyInterface);
    }
}

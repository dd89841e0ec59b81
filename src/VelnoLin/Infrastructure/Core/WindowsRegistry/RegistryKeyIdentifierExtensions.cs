namespace VelnoLin.Infrastructure.Core.WindowsRegistry
{
    /// <summary>
    /// RegistryKeyIdentifier Extensions class.
    /// </summary>
    internal static class RegistryKeyIdentifierExtensions
    {
        /// <summary>
        /// Determines whether the current registry key instance is a valid registry key identifier.
        /// </summary>
        /// <param name="keyIdentifier">RegistryKeyIdentifier instance.</param>
        /// <returns>True if the current registry key instance is a valid registry key. False otherwise.</returns>
        public static bool IsValid(this RegistryKeyIdentifier keyIdentifier)
        {
            // Lets callers test a possibly null reference without checking it themselves; a null
            // identifier is never valid.
            if (keyIdentifier == null)
            {
                return false;
            }
            
            return keyIdentifier.IsValidInternal();
        }

    }
}

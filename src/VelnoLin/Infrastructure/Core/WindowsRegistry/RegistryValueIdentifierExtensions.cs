namespace VelnoLin.Infrastructure.Core.WindowsRegistry
{
    /// <summary>
    /// RegistryValueIndetifier Extensions class.
    /// </summary>
    internal static class RegistryValueIdentifierExtensions
    {
        /// <summary>
        /// Determines whether the current registry value instance is a valid registry value identifier.
        /// </summary>
        /// <param name="valueIdentifier">RegistryValueIdentifier instance.</param>
        /// <returns>True if the current registry value instance is a valid 
        /// registry value identifier. False otherwise.</returns>
        public static bool IsValid(this RegistryValueIdentifier valueIdentifier)
        {
            // Gives the null handling of the key identifier's IsValid extension to values, so
            // callers need no null check.
            if (valueIdentifier == null)
            {
                return false;
            }

            return valueIdentifier.IsValidInternal();
        }

    }
}

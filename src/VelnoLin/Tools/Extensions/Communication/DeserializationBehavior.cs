namespace VelnoLin.Tools.Extensions.Communication
{
    /// <summary>
    /// Defines how DTOs are treated during deserialization.
    /// </summary>
    public enum DeserializationBehavior
    {
        /// <summary>
        /// Default leaves DTO arrays missing from the payload as null.
        /// </summary>
        Default,
        /// <summary>
        /// This initializes array members that would otherwise stay null after deserialization, so
        /// consumers can enumerate them without null checks.
        /// </summary>
        InitializeNullArrays
    }
}

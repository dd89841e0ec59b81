namespace VelnoLin.Tools.ParameterTypeSystem
{
    /// <summary>
    /// Represents a value which exists within a unique enum.
    /// </summary>
    /// <remarks>
    /// Contains the name of the value and the enum value which it represents.
    /// </remarks>
    public class EnumValue
    {
        /// <summary>
        /// Creates an instance of an <see cref="EnumValue"/> instance.
        /// </summary>
        public EnumValue(object enumValue, string name)
        {
            // Both values are stored as given with no check, so Value is not verified to be an
            // enum member and Name may be null.
            Value = enumValue;
            Name = name;
        }

        /// <summary>
        /// The enum value.
        /// </summary>
        public object Value { get; private set; }
        
        /// <summary>
        /// The display name for the enum.
        /// </summary>
        public string Name { get; private set; }
    }
}

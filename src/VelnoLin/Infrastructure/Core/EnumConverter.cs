using System;

namespace VelnoLin.Infrastructure.Core
{
    /// <summary>
    /// Converts an integer stored in a database column back to the enum member it was cast from.
    /// A value that names no member throws, so a record written by another version is reported
    /// rather than mapped to a member that does not exist.
    /// </summary>
    public abstract class EnumConverter<TEnum> where TEnum : struct
    {
        public static TEnum ConvertFrom(int value)
        {
            if (!Enum.IsDefined(typeof(TEnum), value))
            {
                throw new ArgumentOutOfRangeException(nameof(value), value, $"'{value}' is no value of {typeof(TEnum).Name}.");
            }

            return (TEnum)Enum.ToObject(typeof(TEnum), value);
        }

        /// <summary>
        /// A null column stays null.
        /// </summary>
        public static TEnum? ConvertFrom(int? value)
        {
            return value.HasValue ? ConvertFrom(value.Value) : (TEnum?)null;
        }
    }
}

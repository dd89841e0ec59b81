using System;

namespace VelnoLin.Tools;

public static class EnumStringExtensions
{
    /// <summary>
    /// Reads the name of a member of <typeparamref name="TEnum"/>, e.g. to carry an enum of the API over to its
    /// namesake of the tools; the case of the name must match.
    /// </summary>
    public static TEnum ToEnum<TEnum>(this string value) where TEnum : struct
    {
        return (TEnum)Enum.Parse(typeof(TEnum), value);
    }
}

/*
 * Wraps an enum-valued parameter and lists every enum member with a display mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelnoLin.Tools.ParameterTypeSystem
{
    class EnumParameter : BaseParameter<object>, IEnumRuntimeParameter
    {
        readonly IEnumerable<EnumValue> enumValues;

        public EnumParameter(Type enumType, string name, Func<object> getValue, Action<object> setValue, IEnumerable<EnumValue> enumValues)
            : base(name, getValue, setValue)
        {
            if (!enumType.IsEnum)
                throw new Exception(enumType.FullName + " is not an anum type.");

            // Deferred query: it reruns on each enumeration, the first supplied mapping whose
            // Value equals the member wins, otherwise the member's ToString() is used, and
            // mappings matching no member are dropped.
            this.enumValues = Enum.GetValues(enumType).OfType<object>().Select(e => new
            {
                e,
                mapping = enumValues.FirstOrDefault(enumValue => enumValue.Value.Equals(e))
            }).Select(t => t.mapping ?? new EnumValue(t.e, t.e.ToString()));
        }

        public IEnumerable<EnumValue> EnumValues { get => enumValues; }
    }
}

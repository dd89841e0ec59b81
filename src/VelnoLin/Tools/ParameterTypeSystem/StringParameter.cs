/*
 * A string parameter that truncates any value longer than the maximum length before storing it.
 */
using System;

namespace VelnoLin.Tools.ParameterTypeSystem
{
    class StringParameter : BaseParameter<string>, IStringRuntimeParameter
    {
        private int maxLength;

        public StringParameter(string name, Func<string> getValue, Action<string> setValue, int maxLength)
            : base(name, getValue, setValue)
        {
            MaxLength = maxLength;
        }

        public int MaxLength { get => maxLength; private set => maxLength = value; }

        public override void SetValue(string value)
        {
            // Keeps the first MaxLength characters, so MaxLength 5 turns "abcdefg" into "abcde",
            // while shorter strings pass unchanged.
            if (value.Length > MaxLength)
                value = value.Substring(0, MaxLength);

            base.SetValue(value);
        }
    }
}

/*
 * An integer parameter that clamps every value written through SetValue into the inclusive range
 * given at construction.
 */
using System;

namespace VelnoLin.Tools.ParameterTypeSystem
{
    class IntegerParameter : BaseParameter<int>, IIntegerRuntimeParameter
    {
        private int maxValue;
        private int minValue;

        public IntegerParameter(string name, Func<int> getValue, Action<int> setValue, int minValue, int maxValue)
            : base(name, getValue, setValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public int MinValue { get => minValue; private set => minValue = value; }
        public int MaxValue { get => maxValue; private set => maxValue = value; }

        public override void SetValue(int value)
        {
            // Clamps inclusively: with range 0..10, 15 becomes 10 and -3 becomes 0, and the base
            // setter then stores the result.
            if (value > MaxValue)
                value = MaxValue;
            else if (value < MinValue)
                value = MinValue;

            base.SetValue(value);
        }
    }
}

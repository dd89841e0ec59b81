/*
 * Base for transfer-function elements that give an output only inside an input range. GetValue
 * tests the range and hands in-range inputs to the subclass, returning a fixed out-of-range value
 * otherwise. The color and gray subtypes fix the input type to double and set their own
 * out-of-range values.
 */
using System;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// single element of transfer function mapping ranges of input parameters to output values
    /// </summary>
    /// <typeparam name="TIn">
    /// type of the input parameter
    /// </typeparam>
    /// <typeparam name="TOut">
    /// type of the output parameter
    /// </typeparam>
    public abstract class TransferFuncElementBase<TIn, TOut> : ITransferFuncElement<TIn, TOut> where TIn : IComparable<TIn>
    {
        protected TransferFuncElementBase(TIn minInput, TIn maxInput)
        {
            MaxInput = maxInput;
            MinInput = minInput;
            OutOfRangeValue = default(TOut);
            // By default, an element replaces whatever Aggregate has collected so far.
            AggregatorFunc = TransferFuncAggregators.DiscardFirst<TOut>();
        }

        public Func<TOut, TOut, TOut> AggregatorFunc { get; set; }

        public TIn MaxInput { get; set; }

        public TIn MinInput { get; set; }

        public virtual TOut OutOfRangeValue { get; set; }

        public TOut GetValue(TIn value)
        {
            // Both bounds are inclusive: with Min 0.2 and Max 0.5, inputs 0.2 and 0.5 are mapped
            // but 0.6 is not. If Min is above Max, every input is out of range.
            if (value.CompareTo(MinInput) < 0)
            {
                return OutOfRangeValue;
            }
            if (value.CompareTo(MaxInput) > 0)
            {
                return OutOfRangeValue;
            }
            return GetValueInternal(value);
        }

        protected abstract TOut GetValueInternal(TIn value);
    }

    public abstract class TransferFuncElementColor : TransferFuncElementBase<double, ArgbColor>
    {
        protected TransferFuncElementColor(double minValue, double maxValue)
            : base(minValue, maxValue)
        {
            OutOfRangeValue = new ArgbColor(255, 0, 0, 0);
        }
    }

    public abstract class TransferFuncElementGray : TransferFuncElementBase<double, double>
    {
        protected TransferFuncElementGray(double minValue, double maxValue)
            : base(minValue, maxValue)
        {
            OutOfRangeValue = 0;
        }
    }
}

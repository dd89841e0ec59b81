using System;
using System.Collections.Generic;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// One element of a transfer function: maps inputs from MinInput to MaxInput (inclusive) to outputs, and
    /// everything else to OutOfRangeValue. AggregatorFunc combines its value with those of the elements before
    /// it.
    /// </summary>
    public interface ITransferFuncElement<TIn, TOut>
    {
        Func<TOut, TOut, TOut> AggregatorFunc { get; set; }

        TIn MaxInput { get; set; }

        TIn MinInput { get; set; }

        TOut OutOfRangeValue { get; set; }

        TOut GetValue(TIn value);
    }

    /// <summary>
    /// A transfer function as a list of elements; raises TransferFunctionModelUpdated when they change.
    /// </summary>
    public interface ITransferFuncModel<TIn, TOut>
    {
        IEnumerable<ITransferFuncElement<TIn, TOut>> Elements { get; }

        event EventHandler TransferFunctionModelUpdated;
    }

    /// <summary>A transfer function over normalised inputs (0 to 1).</summary>
    public interface ITransferFuncModel<TOut> : ITransferFuncModel<double, TOut>
    {
    }

    /// <summary>A transfer function from normalised gray values to gray values.</summary>
    public interface ITransferFuncModelGray : ITransferFuncModel<double>
    {
    }

    /// <summary>A transfer function sampled into a lookup table, which follows the function's changes.</summary>
    public interface ITransferFuncLutProvider<TLut>
    {
        TLut[] Lut { get; }

        event EventHandler LutUpdatedEvent;
    }

    /// <summary>
    /// The transfer function of projection rays: normalised gray values below LowerBound count 0, values
    /// from LowerBound to UpperBound rise as ((x - LowerBound) / (UpperBound - LowerBound))^Gamma, values above
    /// UpperBound count 1. Update builds the elements from these settings.
    /// </summary>
    public class TFModelProjectionGamma : ITransferFuncModelGray
    {
        private ITransferFuncElement<double, double>[] m_Elements = new ITransferFuncElement<double, double>[0];

        public TFModelProjectionGamma(double lowerBound, double upperBound, double gamma)
        {
            LowerBound = lowerBound;
            UpperBound = upperBound;
            Gamma = gamma;
        }

        public double LowerBound { get; set; }

        public double UpperBound { get; set; }

        public double Gamma { get; set; }

        public IEnumerable<ITransferFuncElement<double, double>> Elements
        {
            get { return m_Elements; }
        }

        public event EventHandler TransferFunctionModelUpdated;

        /// <summary>Builds the elements from the current settings and tells the listeners.</summary>
        public void Update()
        {
            Func<double, double, double> max = Math.Max;
            m_Elements = new ITransferFuncElement<double, double>[]
            {
                new GammaRamp(LowerBound, UpperBound, Gamma) { AggregatorFunc = max },
                new Saturation(UpperBound, double.MaxValue) { AggregatorFunc = max },
            };
            TransferFunctionModelUpdated?.Invoke(this, EventArgs.Empty);
        }

        private sealed class GammaRamp : TransferFuncElementGray
        {
            private readonly double m_Gamma;

            public GammaRamp(double minValue, double maxValue, double gamma)
                : base(minValue, maxValue)
            {
                m_Gamma = gamma;
            }

            protected override double GetValueInternal(double value)
            {
                var width = MaxInput - MinInput;
                return width > 0 ? Math.Pow((value - MinInput) / width, m_Gamma) : 1;
            }
        }

        private sealed class Saturation : TransferFuncElementGray
        {
            public Saturation(double minValue, double maxValue)
                : base(minValue, maxValue)
            {
            }

            protected override double GetValueInternal(double value)
            {
                return 1;
            }
        }
    }
}

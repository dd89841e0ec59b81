using System;
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Color;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// The grey colours of a window of 16-bit grey values: the normalized input (0..1 of the full 16-bit range)
    /// between <see cref="Min"/> and <see cref="Max"/> rises from black to white, with brightness, contrast,
    /// gamma and inversion applied as the frame's grey-scale settings do. Grey values outside the window are
    /// black below it and white above it, or the <see cref="OutOfRangeColors"/> while they are set.
    /// </summary>
    public class TFModelVolumeColorGrayScaleRamp : ITransferFuncModel<ArgbColor>
    {
        private ITransferFuncElement<double, ArgbColor>[] m_Elements = new ITransferFuncElement<double, ArgbColor>[0];

        public TFModelVolumeColorGrayScaleRamp(ushort min, ushort max, double brightness, double contrast, double gamma, bool applyInversion)
        {
            Min = min;
            Max = max;
            Brightness = brightness;
            Contrast = contrast;
            Gamma = gamma;
            ApplyInversion = applyInversion;
            Update();
        }

        public ushort Min { get; set; }

        public ushort Max { get; set; }

        public double Brightness { get; set; }

        public double Contrast { get; set; }

        public double Gamma { get; set; }

        public bool ApplyInversion { get; set; }

        public OutOfRangeColors OutOfRangeColors { get; set; }

        public IEnumerable<ITransferFuncElement<double, ArgbColor>> Elements
        {
            get { return m_Elements; }
        }

        public event EventHandler TransferFunctionModelUpdated;

        public void Update()
        {
            var executor = new BCGIExecutor(Brightness, Contrast, Gamma, ApplyInversion);
            var low = Math.Min(Min, Max) / (double)ushort.MaxValue;
            var high = Math.Max(Min, Max) / (double)ushort.MaxValue;
            var black = new ArgbColor(255, 0, 0, 0);
            var white = new ArgbColor(255, 255, 255, 255);
            m_Elements = new ITransferFuncElement<double, ArgbColor>[]
            {
                new Constant(double.MinValue, low, OutOfRangeColors?.Low ?? (ApplyInversion ? white : black)),
                new Ramp(low, high, executor),
                new Constant(high, double.MaxValue, OutOfRangeColors?.High ?? (ApplyInversion ? black : white)),
            };
            TransferFunctionModelUpdated?.Invoke(this, EventArgs.Empty);
        }

        private sealed class Ramp : TransferFuncElementColor
        {
            private readonly BCGIExecutor m_Executor;

            public Ramp(double minValue, double maxValue, BCGIExecutor executor)
                : base(minValue, maxValue)
            {
                m_Executor = executor;
                AggregatorFunc = TransferFuncAggregators.MediumRgba;
            }

            protected override ArgbColor GetValueInternal(double value)
            {
                var width = MaxInput - MinInput;
                var grey = (byte)Math.Round(255 * m_Executor.ApplyToNormalizedValue(width > 0 ? (value - MinInput) / width : 1));
                return new ArgbColor(255, grey, grey, grey);
            }
        }

        private sealed class Constant : TransferFuncElementColor
        {
            private readonly ArgbColor m_Color;

            public Constant(double minValue, double maxValue, ArgbColor color)
                : base(minValue, maxValue)
            {
                m_Color = color;
                AggregatorFunc = TransferFuncAggregators.MediumRgba;
            }

            protected override ArgbColor GetValueInternal(double value)
            {
                return m_Color;
            }
        }
    }

    /// <summary>
    /// The colours that mark the grey values below and above a window.
    /// </summary>
    public class OutOfRangeColors
    {
        public OutOfRangeColors(ArgbColor low, ArgbColor high)
        {
            Low = low;
            High = high;
        }

        public ArgbColor Low { get; }

        public ArgbColor High { get; }
    }
}

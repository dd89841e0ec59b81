using System;
using System.Collections.Generic;
using Evvovik.Quatato.Utilities;
using VelnoLin.Tools.Extensions.Color;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// The colours that mark the gray values below (Low) and above (High) the window of a gray scale ramp.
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

    /// <summary>
    /// The gray scale window of the 2D volume views over 16-bit gray values (the input 0 to 1 stands for 0 to
    /// 65536): gray values from Min to Max rise from black to white, after brightness, contrast, gamma and
    /// inversion as BCGIExecutor applies them; those below Min are black and those above Max white, or, while
    /// OutOfRangeColors is set, its colours. Update builds the element from these settings and tells the listeners.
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

        /// <summary>The lowest gray value of the window.</summary>
        public ushort Min { get; set; }

        /// <summary>The highest gray value of the window.</summary>
        public ushort Max { get; set; }

        public double Brightness { get; set; }

        public double Contrast { get; set; }

        public double Gamma { get; set; }

        public bool ApplyInversion { get; set; }

        /// <summary>The colours of the gray values outside the window; null shows them black and white.</summary>
        public OutOfRangeColors OutOfRangeColors { get; set; }

        public IEnumerable<ITransferFuncElement<double, ArgbColor>> Elements
        {
            get { return m_Elements; }
        }

        public event EventHandler TransferFunctionModelUpdated;

        /// <summary>Builds the element from the current settings and tells the listeners.</summary>
        public void Update()
        {
            m_Elements = new ITransferFuncElement<double, ArgbColor>[]
            {
                new GrayRamp(Min, Max, new BCGIExecutor(Brightness, Contrast, Gamma, ApplyInversion), OutOfRangeColors)
            };
            TransferFunctionModelUpdated?.Invoke(this, EventArgs.Empty);
        }

        private sealed class GrayRamp : TransferFuncElementColor
        {
            private const double GrayValues = 65536;
            private readonly double m_Min;
            private readonly double m_Max;
            private readonly BCGIExecutor m_Bcgi;
            private readonly OutOfRangeColors m_OutOfRangeColors;

            public GrayRamp(ushort min, ushort max, BCGIExecutor bcgi, OutOfRangeColors outOfRangeColors)
                : base(double.MinValue, double.MaxValue)
            {
                m_Min = min;
                m_Max = max;
                m_Bcgi = bcgi;
                m_OutOfRangeColors = outOfRangeColors;
            }

            protected override ArgbColor GetValueInternal(double value)
            {
                var gray = Math.Round(value * GrayValues);
                if (m_OutOfRangeColors != null && gray < m_Min)
                    return m_OutOfRangeColors.Low;
                if (m_OutOfRangeColors != null && gray > m_Max)
                    return m_OutOfRangeColors.High;
                var share = m_Max > m_Min ? (gray - m_Min) / (m_Max - m_Min) : (gray >= m_Min ? 1 : 0);
                var level = (byte)Math.Round(255 * m_Bcgi.ApplyToNormalizedValue(Math.Max(0, Math.Min(1, share))));
                return new ArgbColor { A = 255, R = level, G = level, B = level };
            }
        }
    }
}

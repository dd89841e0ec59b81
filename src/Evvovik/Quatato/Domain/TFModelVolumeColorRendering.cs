using System;
using System.Collections.Generic;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// The colour transfer function of the volume rendering, over gray values normalised by the volume's
    /// maximum gray value: soft tissue below the bone gray value in a faint tissue colour, bone from the bone
    /// gray value up in a bone colour that grows opaque. BoneVisible and SoftTissueVisible choose the parts;
    /// Update builds the elements from these settings and tells the listeners.
    /// </summary>
    public class TFModelVolumeColorRendering : ITransferFuncModel<ArgbColor>
    {
        private static readonly ArgbColor BoneColor = new ArgbColor(255, 255, 250, 235);
        private static readonly ArgbColor SoftTissueColor = new ArgbColor(40, 200, 120, 100);

        private readonly VolumeDataProperties m_VolumeProperties;
        private ITransferFuncElement<double, ArgbColor>[] m_Elements = new ITransferFuncElement<double, ArgbColor>[0];

        public TFModelVolumeColorRendering(VolumeDataProperties volumeProperties)
        {
            m_VolumeProperties = volumeProperties;
            BoneVisible = true;
        }

        public bool BoneVisible { get; set; }

        public bool SoftTissueVisible { get; set; }

        public IEnumerable<ITransferFuncElement<double, ArgbColor>> Elements
        {
            get { return m_Elements; }
        }

        public event EventHandler TransferFunctionModelUpdated;

        /// <summary>Builds the elements from the current settings and tells the listeners.</summary>
        public void Update()
        {
            double maxGray = Math.Max(1, m_VolumeProperties.MaxGrayValue);
            double bone = Math.Min(1.0, m_VolumeProperties.BoneGrayValue / maxGray);
            var elements = new List<ITransferFuncElement<double, ArgbColor>>();
            if (SoftTissueVisible)
                elements.Add(new OpacityRamp(0, bone, SoftTissueColor));
            if (BoneVisible)
                elements.Add(new OpacityRamp(bone, 1.0, BoneColor));
            m_Elements = elements.ToArray();
            TransferFunctionModelUpdated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The colour, its opacity rising linearly from zero at MinInput to the colour's own at MaxInput.</summary>
        private sealed class OpacityRamp : TransferFuncElementColor
        {
            private readonly ArgbColor m_Color;

            public OpacityRamp(double minValue, double maxValue, ArgbColor color)
                : base(minValue, maxValue)
            {
                m_Color = color;
                OutOfRangeValue = new ArgbColor(0, 0, 0, 0);
                AggregatorFunc = TransferFuncAggregators.MediumRgba;
            }

            protected override ArgbColor GetValueInternal(double value)
            {
                var width = MaxInput - MinInput;
                var share = width > 0 ? (value - MinInput) / width : 1;
                var color = m_Color;
                color.A = (byte)(m_Color.A * Math.Max(0, Math.Min(1, share)));
                return color;
            }
        }
    }
}

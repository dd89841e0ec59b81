/*
 * Maps an input value to a color in two ways: the constant element returns its single Color
 * whatever the input, and the linear element blends StartColor toward EndColor channel by channel.
 * Both override the base class's GetValueInternal.
 */
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain
{
    public class TransferFuncElementColorConst : TransferFuncElementColor
    {
        public ArgbColor Color { get; set; }

        public TransferFuncElementColorConst(double minValue, double maxValue)
            : base(minValue, maxValue) { }

        protected override ArgbColor GetValueInternal(double value)
        {
            // The input is ignored, so every value in range gets the same color.
            return this.Color;
        }
    }

    public class TransferFuncElementColorLinear : TransferFuncElementColor
    {
        public TransferFuncElementColorLinear(double minValue, double maxValue)
            : base(minValue, maxValue) { }

        public ArgbColor EndColor { get; set; }

        public ArgbColor StartColor { get; set; }

        protected override ArgbColor GetValueInternal(double value)
        {
            // The ratio is the input's relative position in the range; for example, MinInput 0,
            // MaxInput 10 and value 2.5 give 0.25.
            float ratio = (float)((value - this.MinInput) / (this.MaxInput - this.MinInput));
            // Alpha, red, green and blue are each blended separately with the same ratio.
            return new ArgbColor(
                QuatatoMath.Linear(this.StartColor.Af, this.EndColor.Af, ratio),
                QuatatoMath.Linear(this.StartColor.Rf, this.EndColor.Rf, ratio),
                QuatatoMath.Linear(this.StartColor.Gf, this.EndColor.Gf, ratio),
                QuatatoMath.Linear(this.StartColor.Bf, this.EndColor.Bf, ratio));
        }
    }
}

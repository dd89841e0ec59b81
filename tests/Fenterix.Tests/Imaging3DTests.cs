using Evvovik.Quatato.Domain;
using Evvovik.Quatato.Utilities;
using Xunit;

namespace Fenterix.Tests
{
    public class Imaging3DTests
    {
        /// <summary>
        /// The gray scale window of the 2D volume views, as the view managers set a grayscale adjustment (center
        /// 0.5, width 0.2 of the 16-bit range): gray values below the window are black, above it white, its middle
        /// mid-gray; in the editor's edit mode the out-of-range colours mark both sides, and a brightness shift
        /// lifts the ramp.
        /// </summary>
        [Fact]
        public void TheGrayScaleWindowMapsItsRangeFromBlackToWhiteAndMarksWhatLiesOutside()
        {
            var ramp = new TFModelVolumeColorGrayScaleRamp(0, ushort.MaxValue, 0, 0, 1, false);
            var lut = TransferFuncLutProvider<uint>.Create(ramp, new TransferFuncLutSampler(1 << 16), TransferFunctionMappers.ColorToUIntBGRA);
            ramp.Min = (ushort)(65535 * 0.4);
            ramp.Max = (ushort)(65535 * 0.6);
            ramp.Update();

            Assert.Equal(0xFF000000u, lut.Lut[26000]);
            Assert.Equal(0xFF808080u, lut.Lut[32768]);
            Assert.Equal(0xFFFFFFFFu, lut.Lut[40000]);

            ramp.OutOfRangeColors = new OutOfRangeColors(new ArgbColor(127, 68, 95, 135), new ArgbColor(102, 248, 168, 0));
            ramp.Brightness = 0.2;
            ramp.Update();

            Assert.Equal(0x7F445F87u, lut.Lut[26000]);
            Assert.Equal(0x66F8A800u, lut.Lut[40000]);
            Assert.Equal(0xFFB3B3B3u, lut.Lut[32768]);
        }
    }
}

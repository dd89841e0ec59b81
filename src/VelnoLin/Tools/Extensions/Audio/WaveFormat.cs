/*
 * Makes NAudio's WaveFormat usable as an IWaveFormat. The constructors pass straight through to
 * the base class, and the interface members read the base properties. Initialize overwrites the
 * base's protected fields in place.
 */
using NAudio.Wave;
using VelnoLin.Tools.Extensions.Audio.Contracts;

namespace VelnoLin.Tools.Extensions.Audio
{
    public class WaveFormat : NAudio.Wave.WaveFormat, IWaveFormat
    {
        public WaveFormat() : base()
        {
        }

        public WaveFormat(int sampleRate, int channels) : base(sampleRate, channels)
        {
        }

        public WaveFormat(int sampleRate, int bits, int channels) : base(sampleRate, bits, channels)
        {
        }

        /// <summary>
        /// Writes only the sample rate, bit depth and channel fields; the casts to short keep the
        /// low 16 bits of the bit depth and channel count.
        /// </summary>
        public void Initialize(int sampleRate, int bitsPerSample, int channels)
        {
            this.sampleRate = sampleRate;
            this.bitsPerSample = (short)bitsPerSample;
            this.channels = (short)channels;
        }


        /// <summary>
        /// The explicit members return the NAudio base values unchanged.
        /// </summary>
        int IWaveFormat.Channels => base.Channels;

        int IWaveFormat.BitsPerSample => base.BitsPerSample;

        int IWaveFormat.SampleRate => base.SampleRate;

        int IWaveFormat.AverageBytesPerSecond => base.AverageBytesPerSecond;
    }
}

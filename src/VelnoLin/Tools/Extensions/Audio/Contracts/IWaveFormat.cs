/*
 * Describes an audio format by channel count, bit depth, sample rate and average byte rate, and
 * lets a caller set the first three together.
 */
namespace VelnoLin.Tools.Extensions.Audio.Contracts
{
    public interface IWaveFormat
    {
        int Channels { get; }

        int BitsPerSample { get; }

        int SampleRate { get; }

        int AverageBytesPerSecond { get; }

        void Initialize(int sampleRate, int bitsPerSample, int channels);
    }
}

/*
 * Writes audio bytes to a file through NAudio's WaveFileWriter, which is created when Open runs
 * and then reused by Write and Close.
 */
using VelnoLin.Tools.Extensions.Audio.Contracts;
using NAudio.Wave;

namespace VelnoLin.Tools.Extensions.Audio
{
    public class WaveFileWriter : IWaveFileWriter
    {
        NAudio.Wave.WaveFileWriter _waveFileWriter;

        public void Open(string filename, IWaveFormat format)
        {
            // Only the sample rate and channel count carry over. NAudio's two-argument constructor
            // builds 16-bit PCM, so the given BitsPerSample is not passed on.
            var wf = new NAudio.Wave.WaveFormat(format.SampleRate, format.Channels);
            _waveFileWriter = new NAudio.Wave.WaveFileWriter(filename, wf);
        }


        public void Close()
        {
            // Close and Write both do nothing until Open has created the writer.
            if (_waveFileWriter != null)
            {
                _waveFileWriter.Close();
            }
        }


        public void Write(byte[] data, int offset, int count)
        {
            if (_waveFileWriter != null)
            {
                _waveFileWriter.Write(data, offset, count);
            }
        }
    }
}

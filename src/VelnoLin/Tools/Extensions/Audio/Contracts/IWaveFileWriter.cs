/*
 * Contract for writing raw audio bytes to a file: Open with a name and a format, Write chunks,
 * then Close.
 */
namespace VelnoLin.Tools.Extensions.Audio.Contracts
{
    public interface IWaveFileWriter
    {
        void Open(string filename, IWaveFormat format);

        void Write(byte[] data, int offset, int count);

        void Close();
    }
}

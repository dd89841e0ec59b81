/*
 * Carries one recorded chunk to subscribers: the buffer, and the count of its bytes that hold
 * recorded audio.
 */
using System;

namespace VelnoLin.Tools.Extensions.Audio.Contracts
{
    public class FenterixWaveInEventArgs : EventArgs
    {
        public FenterixWaveInEventArgs(byte[] buffer, int bytesRecorded)
        {
            Buffer = buffer;
            BytesRecorded = bytesRecorded;
        }
        public int BytesRecorded { get; }

        public byte[] Buffer { get; }
    }
}

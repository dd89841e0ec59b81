/*
 * Recording contract: set a format, start and stop capture, receive captured bytes through
 * DataAvailable, and dispose when finished.
 */
using System;

namespace VelnoLin.Tools.Extensions.Audio.Contracts
{
    public interface IWaveIn: IDisposable
    {
        event EventHandler<FenterixWaveInEventArgs> DataAvailable;

        IWaveFormat WaveFormat { get; set; }

        void StartRecording();

        void StopRecording();
    }
}

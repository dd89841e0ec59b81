/*
 * Playback contract: open a source URI, then play, pause or stop it, read or set volume and
 * position, and read the natural duration.
 */
using System;
using System.Windows;

namespace VelnoLin.Tools.Extensions.Audio.Contracts
{
    public interface IAudioPlayer
    {
        double Volume { get; set; }

        TimeSpan Position { get; set; }

        Duration NaturalDuration { get; }

        void Open(Uri source);

        void Close();

        void Play();

        void Pause();

        void Stop();
    }
}

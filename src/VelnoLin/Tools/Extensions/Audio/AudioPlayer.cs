/*
 * Adapts the WPF MediaPlayer to IAudioPlayer. Each interface member forwards to the inherited
 * MediaPlayer member of the same name, so callers that hold only the interface can drive playback
 * without depending on MediaPlayer.
 */
using VelnoLin.Tools.Extensions.Audio.Contracts;
using System;
using System.Windows;
using System.Windows.Media;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace VelnoLin.Tools.Extensions.Audio
{ 
    public class AudioPlayer : MediaPlayer, IAudioPlayer
    {
        public AudioPlayer()
        { }

        /// <summary>
        /// These are explicit implementations, so they can be reached only through an IAudioPlayer
        /// reference.
        /// </summary>
        double IAudioPlayer.Volume { get => Volume; set => Volume = value; }

        TimeSpan IAudioPlayer.Position { get => Position; set => Position = value; }

        Duration IAudioPlayer.NaturalDuration => NaturalDuration;

        void IAudioPlayer.Open(Uri source)
        {
            Open(source);
        }

        void IAudioPlayer.Close()
        {
            Close();
        }

        void IAudioPlayer.Play()
        {
            Play();
        }

        void IAudioPlayer.Pause()
        {
            Pause();
        }

        void IAudioPlayer.Stop()
        {
            Stop();
        }
    }
}

/*
 * Wraps NAudio's WaveIn so callers work with IWaveFormat and FenterixWaveInEventArgs instead of
 * NAudio types. The constructor subscribes to the base recording event, and each chunk is
 * re-raised as this class's own DataAvailable event.
 */
using NAudio.Wave;
using VelnoLin.Tools.Extensions.Audio.Contracts;
using IWaveIn = VelnoLin.Tools.Extensions.Audio.Contracts.IWaveIn;
using System;

namespace VelnoLin.Tools.Extensions.Audio
{
    public class WaveIn : NAudio.Wave.WaveIn, IWaveIn
    {
        private IWaveFormat _waveFormat;
        /// <summary>
        /// This hides the NAudio DataAvailable event. Subscribers get FenterixWaveInEventArgs through
        /// the handler below.
        /// </summary>
        public event EventHandler<FenterixWaveInEventArgs> DataAvailable;

        public WaveIn() : base()
        {
            // Subscribed once per instance, so each base chunk produces at most one re-raised
            // event.
            base.DataAvailable += DataAvailableEventHandler;
        }

        public new IWaveFormat WaveFormat 
        { 
            // On first read this builds a wrapper from the base format's rate and channels and
            // caches it, so later reads return that same object.
            get => _waveFormat ?? (_waveFormat = new WaveFormat(base.WaveFormat.SampleRate, base.WaveFormat.Channels));
            set
            {
                // Stores the caller's object for later reads. The base gets a new NAudio format
                // built from the rate and channels only, which NAudio makes 16-bit PCM.
                _waveFormat = value;
                var wf = new NAudio.Wave.WaveFormat(_waveFormat.SampleRate, _waveFormat.Channels);
                base.WaveFormat = wf;
            } 
        }

        void DataAvailableEventHandler(object sender, WaveInEventArgs eventArgs)
        {
            // With no subscribers the chunk is dropped. Otherwise the same buffer array from
            // NAudio is handed on by reference, not copied.
            if (DataAvailable != null)
            {
                var fenterixEventArgs = new FenterixWaveInEventArgs(eventArgs.Buffer, eventArgs.BytesRecorded);
                DataAvailable(this, fenterixEventArgs);
            }
        }
    }
}

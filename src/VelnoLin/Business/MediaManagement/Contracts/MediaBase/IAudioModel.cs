namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// Recording and playback control; each action has a Can method that callers check first.
    /// </summary>
    public interface IAudioModel : IMediaBaseModel
    {
        AudioState AudioModelState { get; }
        double Position { get; set; }
        double Length { get; }
        double Volume { get; set; }
        /// <summary>
        /// RecordingChannels, SampleRate and BitsPerSample describe the recording format and only
        /// matter before recording starts.
        /// </summary>
        double MaxRecordingTime { get; set; }

        int RecordingChannels { get; set; }
        int SampleRate { get; set; }
        int BitsPerSample { get; set; }

        void StartRecording();
        bool CanStartRecording();
        void Stop();        // stop playback or recording.
        bool CanStop();
        void Pause();
        bool CanPause();
        void StartPlay();
        bool CanStartPlay();
    }

    public enum AudioState
    {
        Initial,        // new model, no audio so far, no audio object
        AudioAvailable, // ready to record or to play - audio object exists
        Recording,
        Playing,
        Paused
    }
}

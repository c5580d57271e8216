/*
 * An audio source that records, with a recording flag and an adjustable gain.
 */
namespace ralnoVel.Core.Audio.Interfaces
{
    public interface IAudioRecordSource : IAudioSource
    {
        bool IsRecording { get; set; }

        void SetAudioGain(int gain);
    }
}

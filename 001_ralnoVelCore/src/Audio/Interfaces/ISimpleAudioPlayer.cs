/*
 * Plays a local audio file, with optional completion, error and prepared callbacks, and can stop
 * playback.
 */
using System;

namespace ralnoVel.Core.Audio.Interfaces
{
    public interface ISimpleAudioPlayer
    {
        void Start(string localPath, Action onComplete = null, Action onError = null, Action onPrepared = null);
        void Stop();
    }
}

/*
 * Callback that receives a list of detected notes.
 */
using System.Collections.Generic;
using ralnoVel.Core.Services.AudioPitchDetection;

namespace ralnoVel.Core.Audio.Sink
{
    public interface IAudioPitchListener
    {
        void NewPitches(List<DetectedNote> pitches);
    }
}

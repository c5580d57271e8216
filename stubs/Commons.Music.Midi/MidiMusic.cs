// Stand-in for managed-midi's MidiMusic, MidiTrack and MidiMessage: hold the tracks and their
// timed events in the order given, for SmfWriter to write.
using System.Collections.Generic;

namespace Commons.Music.Midi
{
    public class MidiMusic
    {
        internal List<MidiTrack> Tracks { get; } = new List<MidiTrack>();

        /// <summary>
        /// Ticks per quarter note, written as the header's division.
        /// </summary>
        public short DeltaTimeSpec { get; set; }

        public byte Format { get; set; }

        public void AddTrack(MidiTrack track)
        {
            Tracks.Add(track);
        }
    }

    public class MidiTrack
    {
        internal List<MidiMessage> Messages { get; } = new List<MidiMessage>();

        public void AddMessage(MidiMessage message)
        {
            Messages.Add(message);
        }
    }

    public class MidiMessage
    {
        /// <summary>
        /// deltaTime: ticks since the previous message of the track.
        /// </summary>
        public MidiMessage(int deltaTime, MidiEvent evt)
        {
            DeltaTime = deltaTime;
            Event = evt;
        }

        internal int DeltaTime { get; }

        internal MidiEvent Event { get; }
    }
}

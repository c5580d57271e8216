// Stand-in for managed-midi's MidiEvent, MidiMetaType and MidiCC: one event as its status byte, two
// argument bytes and, for meta events, its data; the constants are the MIDI standard's numbers.
namespace Commons.Music.Midi
{
    public class MidiEvent
    {
        public const byte NoteOff = 0x80;
        public const byte NoteOn = 0x90;
        public const byte CC = 0xB0;
        public const byte Program = 0xC0;
        public const byte Meta = 0xFF;

        /// <summary>
        /// For a meta event, msb is the meta type and lsb the length of data.
        /// </summary>
        public MidiEvent(byte type, byte msb, byte lsb, byte[] data = null)
        {
            StatusByte = type;
            Msb = msb;
            Lsb = lsb;
            Data = data;
        }

        internal byte StatusByte { get; }
        internal byte Msb { get; }
        internal byte Lsb { get; }
        internal byte[] Data { get; }
    }

    public static class MidiMetaType
    {
        public const byte EOT = 0x2F;
        public const byte TimeSignature = 0x58;
        public const byte KeySignature = 0x59;
    }

    public static class MidiCC
    {
        public const byte Volume = 0x07;
        public const byte ResetAllControllers = 0x79;
    }
}

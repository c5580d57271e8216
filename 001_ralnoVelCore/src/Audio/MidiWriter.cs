/*
 * Turns a sequence of music notes into a single-track standard MIDI file and hands it to the
 * platform service to write to filePath. Setup events come first at time zero. Each note follows
 * as a NoteOn and then a NoteOff after its duration, so notes play back to back with no rests. An
 * end-of-track marker closes the track.
 */
using System.IO;
using System.Collections.Generic;
using Commons.Music.Midi;
using ralnoVel.Core.Services.AudioPitchDetection;
using Xamarin.Forms;
using ralnoVel.Core.Interfaces;

namespace ralnoVel.Core.Audio;

public static class MidiWriter
{
    public static void GenerateMidiFile(IList<MusicNote> list, string filePath, short deltaTimeSpec = 256)
    {
        // DeltaTimeSpec is ticks per quarter note; every duration below is scaled from it.
        MidiMusic music = new MidiMusic { DeltaTimeSpec = deltaTimeSpec, Format = 1 };
        MidiTrack track = new MidiTrack();

        byte clocksPerClick = 24;
        byte demiSemiQuaverPerQuarter = 8;

        // Time signature 4/4, in the MIDI meta encoding of a numerator and a power-of-two
        // denominator.
        track.AddMessage(
            new MidiMessage(
                0,
                new MidiEvent(MidiEvent.Meta, MidiMetaType.TimeSignature, 4, new byte[] { 4, 2, clocksPerClick, demiSemiQuaverPerQuarter })));
        track.AddMessage(new MidiMessage(0, new MidiEvent(MidiEvent.Meta, MidiMetaType.KeySignature, 2, new byte[2])));
        track.AddMessage(new MidiMessage(0, new MidiEvent(MidiEvent.CC, MidiCC.ResetAllControllers, 0)));
        track.AddMessage(new MidiMessage(0, new MidiEvent(MidiEvent.Program, 0, 0, new byte[1])));
        track.AddMessage(new MidiMessage(0, new MidiEvent(MidiEvent.CC, MidiCC.Volume, 100)));
        // Controller 10 (pan) is set to the centre value 64; controllers 91 and 93 (reverb and
        // chorus depth) are set to 0.
        track.AddMessage(new MidiMessage(0, new MidiEvent(MidiEvent.CC, 10, 64)));
        track.AddMessage(new MidiMessage(0, new MidiEvent(MidiEvent.CC, 91, 0)));
        track.AddMessage(new MidiMessage(0, new MidiEvent(MidiEvent.CC, 93, 0)));
        track.AddMessage(new MidiMessage(0, new MidiEvent(MidiEvent.Meta, 0x21, 1, new byte[1])));
        foreach (MusicNote note in list)
        {
            int noteLength = 0;
            // Ticks per note: with 256 ticks a minim is 512, a quaver 128 and a demisemiquaver 32;
            // a Length not listed leaves 0.
            switch (note.Length)
            {
                case Core.Services.AudioPitchDetection.Length.Minim:
                    noteLength = 2 * deltaTimeSpec;
                    break;
                case Core.Services.AudioPitchDetection.Length.Semibreve:
                    noteLength = 4 * deltaTimeSpec;
                    break;
                case Core.Services.AudioPitchDetection.Length.Crotchet:
                    noteLength = deltaTimeSpec;
                    break;
                case Core.Services.AudioPitchDetection.Length.Quaver:
                    noteLength = deltaTimeSpec / 2;
                    break;
                case Core.Services.AudioPitchDetection.Length.SemiQuaver:
                    noteLength = deltaTimeSpec / 4;
                    break;
                case Core.Services.AudioPitchDetection.Length.DemiSemiQuaver:
                    noteLength = deltaTimeSpec / 8;
                    break;
            }

            // Dotting adds half. At 256 ticks a dotted crotchet becomes 384; at 100 ticks a
            // demisemiquaver truncates to 12 and its dotted form is 18.
            if (note.IsDotted)
            {
                noteLength = (int)(noteLength * 1.5f);
            }

            track.AddMessage(new MidiMessage(0, new MidiEvent(MidiEvent.NoteOn, note.ToMidiNote(), 127)));
            track.AddMessage(new MidiMessage(noteLength, new MidiEvent(MidiEvent.NoteOff, note.ToMidiNote(), 127)));
        }

        // Finish
        track.AddMessage(new MidiMessage(deltaTimeSpec, new MidiEvent(MidiEvent.Meta, MidiMetaType.EOT, 0)));

        music.AddTrack(track);

        MemoryStream stream = new MemoryStream();

        SmfWriter writer = new SmfWriter(stream);
        writer.WriteMusic(music);
        // Rewinds so the write starts from the first byte of the encoded file.
        stream.Seek(0, SeekOrigin.Begin);

        DependencyService.Get<IPlatformService>().TryWriteToFile(stream, filePath);
    }
}

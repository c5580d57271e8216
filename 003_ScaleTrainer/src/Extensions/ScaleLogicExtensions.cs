/*
 * Builds the note list for a syllabus scale on a given instrument. It passes the scale's tonic,
 * type, octave count and key to ScaleLogic.
 */
using System.Collections.Generic;
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Extensions.Music;
using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Services.AudioPitchDetection;
using ScaleTrainer.Database;

namespace ScaleTrainer.Extensions
{
    public static class ScaleLogicExtensions
    {
        /// <summary>
        /// Picks the lowest tonic the instrument can play. OneHigher starts one octave above
        /// that.
        /// </summary>
        public static List<MusicNote> NotesForScale(this SyllabusScale ss, Instrument inst, bool longTonic = true)
        {
            var lowestNoteOnInstrument = ScaleLogic.LowestNoteOnInstrument(inst.LowestNote, ss.Tonic);
            if(ss.OctaveStart == OctaveStart.OneHigher)
            {
                // Changes the returned start note in place; for example, a tonic found in octave 3
                // moves to octave 4.
                lowestNoteOnInstrument.Octave++;
            }
            // The instrument's own lowest note is passed in addition to the chosen start note.
            return ScaleLogic.NotesForScale(ss.Tonic, ss.Type, 
                                            lowestNoteOnInstrument, 
                                            ss.NumOctaves,
                                            ss.GetKey(), longTonic,
                                            inst.LowestNote);
        }
    }
}

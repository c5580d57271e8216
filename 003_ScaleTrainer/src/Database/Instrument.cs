/*
 * Describes an instrument stored in SQLite: its id, name, lowest playable note, C4 offset, tuning,
 * strings to ignore, clef, fret limit and which views it supports. The constructor sets the
 * identity fields and defaults the clef to treble and the fret limit to none. All other fields
 * keep their C# defaults until assigned: lists are null and support flags are false.
 */
using System.Collections.Generic;
using ralnoVel.Core.Enums;
using ralnoVel.Core.Services.AudioPitchDetection;
using ScaleTrainer.Database.Extensions;
using ScaleTrainer.Enums;
using SQLite;

namespace ScaleTrainer.Database
{
    public class Instrument
    {
        /// <summary>
        /// c4Offset is optional and defaults to 0.
        /// </summary>
        public Instrument(int id, string name, SimpleNote lowestNote, int c4Offset = 0)
        {
            Id = id;
            Name = name;
            LowestNote = lowestNote;
            C4Offset = c4Offset;

            ClefType = ClefType.Treble;
            MaxFret = -1;   // No maximum fret
        }

        [PrimaryKey]
        public int Id { get; set; }

        public string Name { get; set; }

        public SimpleNote LowestNote { get; set; }

        public int C4Offset { get; set; }

        /// <summary>
        /// Null unless assigned, since the constructor does not create it.
        /// </summary>
        public List<SimpleNote> Tuning { get; set; }

        public List<SimpleNote> IgnoreStrings { get; set; }
		
        public ClefType ClefType { get; set; }

        public int MaxFret { get; set; }

        public bool SupportsTab { get; set; }

        public bool SupportsFingerboard { get; set; }

        public bool SupportsKeyboard { get; set; }
    }
}

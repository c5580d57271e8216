/*
 * SQLite row of practice and test settings: how many scales a test uses, long tonic, which minor
 * forms to include, font scales per orientation and screen, and which views to show.
 */
using SQLite;

namespace ScaleTrainer.Database
{
    public class ScaleSettings
    {
        /// <summary>
        /// Not auto-incremented, so the caller supplies the key.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        public int Version { get; set; }

        public int NumTestScales { get; set; }

        public bool LongTonic { get; set; }

        public bool UseMinorHarmonic { get; set; }

        public bool UseMinorMelodic { get; set; }

        public bool UseMinorNatural { get; set; }

        public float PortraitLearnScale { get; set; } // Font scale on portrait

        /// <summary>
        /// Font scale on portrait for the test screen.
        /// </summary>
        public float PortraitTestMeScale { get; set; }

        public float LandscapeLearnScale { get; set; } // Font scale on landscape

        public float LandscapeTestMeScale { get; set; } // Font scale on landscape

        public bool ShowFingerboard { get; set; }

        public bool ShowKeyboard { get; set; }

        public bool ShowScore { get; set; }

        public bool ShowTab { get; set; }
    }
}

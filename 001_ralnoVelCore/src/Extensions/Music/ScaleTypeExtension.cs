/*
 * Extension methods on ScaleType: a minor test, a display string from CoreStrings, and the time
 * signature used for the scale. Each is a fixed switch over the enum, so a new ScaleType member
 * must be added to each switch or it falls to the default result.
 */
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Model.Music;
using ralnoVel.Core.Resources;

namespace ralnoVel.Core.Extensions.Music
{
    public static class ScaleTypeExtension
    {
        /// <summary>
        /// The minor arpeggio and minor pentatonic count as minor along with the three minor
        /// scales. Every other type, including the chromatic scale and the dominant seventh, is not
        /// minor.
        /// </summary>
        public static bool IsMinor(this ScaleType type)
        {
            switch (type)
            {
                case ScaleType.MinorHarmonicScale:
                case ScaleType.MinorMelodicScale:
                case ScaleType.MinorNaturalScale:
                case ScaleType.MinorArpeggio:
                case ScaleType.PentatonicMinor:
                    return true;
            }
            return false;
        }

        public static string DisplayableString(this ScaleType type)
        {
            switch (type)
            {
                case ScaleType.MajorScale: return CoreStrings.ScaleTypeMajorScale;
                case ScaleType.MinorHarmonicScale: return CoreStrings.ScaleTypeMinorHarmonicScale;
                case ScaleType.MinorMelodicScale: return CoreStrings.ScaleTypeMinorMelodicScale;
                case ScaleType.MinorNaturalScale: return CoreStrings.ScaleTypeMinorNaturalScale;
                case ScaleType.ChromaticScale: return CoreStrings.ScaleTypeChromaticScale;
                case ScaleType.MajorArpeggio: return CoreStrings.ScaleTypeMajorArpeggio;
                case ScaleType.MinorArpeggio: return CoreStrings.ScaleTypeMinorArpeggio;
                case ScaleType.DominantSeventh: return CoreStrings.ScaleTypeDominantSeventh;
                case ScaleType.PentatonicMajor: return CoreStrings.ScaleTypePentatonicMajor;
                case ScaleType.PentatonicMinor: return CoreStrings.ScaleTypePentatonicMinor;
            }
            // Reached only for a value outside the ten listed members, e.g. an int cast to
            // ScaleType, and gives null rather than throwing.
            return null;
        }

        /// <summary>
        /// Arpeggios run in threes (6/8); the other scales in pairs of quavers (4/4).
        /// </summary>
        public static TimeSig TimeSigForScaleType(this ScaleType type)
        {
            return type == ScaleType.MajorArpeggio || type == ScaleType.MinorArpeggio ? TimeSig.Sig68 : TimeSig.Sig44;
        }
    }
}

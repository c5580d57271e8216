/*
 * Kinds of exercise: the major scale, three minor scale forms, the chromatic scale, two arpeggios,
 * the dominant seventh and two pentatonic scales.
 */
namespace ralnoVel.Core.Enums.Music
{
    public enum ScaleType
    {
        MajorScale,
        MinorHarmonicScale,
        MinorMelodicScale,
        MinorNaturalScale,
        ChromaticScale,
        MajorArpeggio,
        MinorArpeggio,
        DominantSeventh,
        PentatonicMajor,
        PentatonicMinor
    }
}

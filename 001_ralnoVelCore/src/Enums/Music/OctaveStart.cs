/*
 * Chooses whether an octave range starts at the lowest tonic or one octave higher.
 */
namespace ralnoVel.Core.Enums.Music
{
    public enum OctaveStart
    {
        LowestTonic,
        OneHigher
    }
}

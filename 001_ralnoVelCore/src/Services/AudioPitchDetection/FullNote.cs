/*
 * The natural note letters A to G, with no sharps or flats.
 */
namespace ralnoVel.Core.Services.AudioPitchDetection
{
    public enum FullNote
    {
        A,
        B,
        C,
        D,
        E,
        F,
        G
    }
}

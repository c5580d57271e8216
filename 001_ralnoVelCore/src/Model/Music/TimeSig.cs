/*
 * Time signatures whose names give the beats and the note value, so Sig68 means 6/8.
 */
namespace ralnoVel.Core.Model.Music
{
    public enum TimeSig
    {
        Undefined,
        Sig22,
        Sig34,
        Sig44, // Common Time
        Sig68,
        Sig32,
        Sig24
    }
}

/*
 * Note durations counted in demisemiquavers: a crotchet is 8 units and a minim is 16.
 */
namespace ralnoVel.Core.Services.AudioPitchDetection
{
    public enum Length
    {
        Semibreve = 32,
        Minim = 16,
        Crotchet = 8,
        Quaver = 4,
        SemiQuaver = 2, // 16
        DemiSemiQuaver = 1 // 32
    }
}

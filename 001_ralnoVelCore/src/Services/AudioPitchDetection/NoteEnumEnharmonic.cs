/*
 * Gives flat names and unusual sharp names the NoteEnum value of the note with the same pitch. For
 * example, B_Flat equals A_Sharp, C_Flat equals B and E_Sharp equals F.
 */
namespace ralnoVel.Core.Services.AudioPitchDetection
{
    public enum NoteEnumEnharmonic
    {
        B_Flat = NoteEnum.A_Sharp,
        E_Flat = NoteEnum.D_Sharp,
        A_Flat = NoteEnum.G_Sharp,
        D_Flat = NoteEnum.C_Sharp,
        G_Flat = NoteEnum.F_Sharp,
        C_Flat = NoteEnum.B,
        E_Sharp = NoteEnum.F,
        B_Sharp = NoteEnum.C,
        F_Flat = NoteEnum.E
    }
}

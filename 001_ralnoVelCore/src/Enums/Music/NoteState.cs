/*
 * States a note can take: Undefined, Ok, Sharp, Flat or Missing.
 */
namespace ralnoVel.Core.Enums.Music
{
    public enum NoteState
    {
        Undefined,
        Ok,
        Sharp,
        Flat,
        Missing
    }
}

namespace ralnoVel.Core.Services.AudioPitchDetection
{
    /*
     * We have A, A#, B, C, C#, D, D#, E, F, F#, G, G#
     */
    public enum NoteEnum
    {
        /// <summary>
        /// The first twelve entries run in semitone order from A, values 0 to 11.
        /// </summary>
        A,
        A_Sharp /* A#, Bb */,
        B,
        C,
        C_Sharp /* C#, Db */,
        D,
        D_Sharp,
        E,
        F,
        F_Sharp,
        G,
        G_Sharp,

        /// <summary>
        /// Spelling variants come after index 11, so they are not semitone positions.
        /// </summary>
        B_Flat,
        E_Flat,
        A_Flat,
        D_Flat,
        G_Flat,
        C_Flat,
        E_Sharp,
        B_Sharp,
        F_Flat
    }
}

namespace ralnoVel.Core.Enums
{
    /// <summary>
    /// Main music clef types
    /// </summary>
    public enum ClefType
    {
        /// <summary>
        /// The G clef curls around the second line from the bottom of the staff, specifying
        /// that the note G4 is found on that line.
        /// </summary>
        Treble,

        /// <summary>
        /// The F clef's dots surround the fourth line from the bottom of the staff, specifying
        /// that the note F3 is found on that line.
        /// </summary>
        Bass,

        /// <summary>
        /// The C clef is movable along the staff, with the point where the two "C" marks meet
        /// indicating middle C (C4). When used to represent middle C, the alto clef is sometimes
        /// called the C3 clef.
        /// </summary>
        Alto,
        
        /// <summary>
        ///     Tenor clef, used for the generally higher range of tenors. The C clef marks the
        ///     fourth line from the bottom as middle C.
        /// </summary>
        Tenor,

        /// <summary>
        /// Not a single clef; it stands for treble and bass staves together.
        /// </summary>
        Grand
    }
}

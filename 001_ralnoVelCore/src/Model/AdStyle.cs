using ralnoVel.Core.Attributes;

namespace ralnoVel.Core.Model
{
    [Preserve]
    public enum AdStyle
    {
        Unknown,
        Personalised,
        NonPersonalised,
        /// <summary>
        /// The user is outside the EEA.
        /// </summary>
        NonEea
    }
}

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
        NonEea,
        /// <summary>
        /// The user chose to buy ad removal instead of consenting; ads stay non-personalised.
        /// </summary>
        Premium,
        /// <summary>
        /// Both personalised and non-personalised ads are accepted.
        /// </summary>
        Both
    }
}

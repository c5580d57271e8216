namespace ralnoVel.Core.Interfaces
{
    public interface IHockeyAppConfig
    {
        /// <summary>
        /// Returns the Hockey App API key
        /// </summary>
        /// <returns>The identifier.</returns>
        string Id();
    }
}

namespace ralnoVel.Core.Interfaces
{
    public interface IAboutSettings
    {
        /// <summary>
        /// Text shown on the about page.
        /// </summary>
        string AppName();
        string MainDescription();
        string TwitterLink();
        string Copyright();
    }
}

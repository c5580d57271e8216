namespace ralnoVel.Core.Interfaces
{
    public interface IBootstrap
    {
        /// <summary>
        ///     Initialize the app
        /// </summary>
        void Start();
    }
}

namespace ralnoVel.Core.Interfaces
{
    public interface ILifetime
    {
        /// <summary>
        /// Sets this instance as a singleton.
        /// </summary>
        /// <returns>The singleton.</returns>
        ILifetime AsSingleton();

        /// <summary>
        /// Sets this instance as a transient instance.
        /// </summary>
        /// <returns>The transient.</returns>
        ILifetime AsMultiInstance();
    }
}

using ralnoVel.Core.Enums;

namespace ralnoVel.Core.Interfaces
{
    public interface IAnalyticsConfig2
    {
        /// <summary>
        ///     Analytics provider
        /// </summary>
        /// <returns></returns>
        AnalyticsType AnalyticsType();

        /// <summary>
        ///     Google Analytics Id
        /// </summary>
        /// <returns></returns>
        string Key();

        /// <summary>
        ///     App identity (known on playstore)
        /// </summary>
        /// <returns></returns>
        string AppId();
    }
}

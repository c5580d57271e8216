/*
 * Sets the culture used for localisation and reads back the current one.
 */
using System.Globalization;

namespace ralnoVel.Core.Interfaces
{
    public interface ILocalize
    {
        void SetLocale(CultureInfo ci);

        CultureInfo GetCurrentCultureInfo();
    }
}

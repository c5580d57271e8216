/*
 * Maps each instrument enum value to its localized name from the string resources, so the text
 * follows the app's resource culture.
 */
using ScaleTrainer.Enums;
using ScaleTrainer.Resources;

namespace ScaleTrainer.Database.Extensions
{
    public static class InstrumentExtensions
    {
        public static string ToShortName(this InstrumentEnum instrument)
        {
            switch (instrument)
            {
                case InstrumentEnum.Guitar:
                    return Strings.InstrumentGuitar;
                case InstrumentEnum.Cello:
                    return Strings.InstrumentCello;
                case InstrumentEnum.Violin:
                    return Strings.InstrumentViolin;
                case InstrumentEnum.Viola:
                    return Strings.InstrumentViola;
                case InstrumentEnum.Ukelele:
                    return Strings.InstrumentUkelele;
                case InstrumentEnum.BassGuitar:
                    return Strings.InstrumentBassGuitar;
            }

            // Any value without a case, such as an integer cast to the enum, yields an empty
            // string rather than an exception.
            return "";
        }
    }
}

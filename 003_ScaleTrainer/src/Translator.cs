/*
 * Resolves a text key to a string for the current thread's culture, trying the app's own resources
 * first and falling back to the core resources when that gives null or empty; one shared instance
 * is exposed as the translator.
 */
using System.Globalization;
using System.Threading;

using ralnoVel.Core;
using ralnoVel.Core.Resources;
using ScaleTrainer.Resources;

namespace ScaleTrainer
{
    public class Translator : CoreTranslator
    {
        public static CoreTranslator Instance { get; } = new Translator();

        public override string this[string text]
        {
            get
            {
                CultureInfo ci = Thread.CurrentThread.CurrentCulture;
                string translation = Strings.ResourceManager.GetString(text, ci);
                if (!string.IsNullOrEmpty(translation))
                {
                    return translation;
                }
                return CoreStrings.ResourceManager.GetString(text, ci);
            }
        }
    }
}

/*
 * Binding converter that turns a ScaleType into its display name through DisplayableString;
 * converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using ralnoVel.Core.Enums.Music;
using ralnoVel.Core.Extensions.Music;
using Xamarin.Forms;

namespace ScaleTrainer.Converters
{
    /// <summary>
    /// The display name of a scale type.
    /// </summary>
    public class ScaleTypeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any value that is not a ScaleType shows as an empty string rather than
            // failing.
            return value is ScaleType type ? type.DisplayableString() : "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

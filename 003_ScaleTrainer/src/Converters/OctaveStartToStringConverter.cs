using System;
using System.Globalization;
using ralnoVel.Core.Enums.Music;
using ScaleTrainer.Resources;
using Xamarin.Forms;

namespace ScaleTrainer.Converters
{
    /// <summary>
    /// The octave a scale starts in, with the texts the scale list shows for it.
    /// </summary>
    public class OctaveStartToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is OctaveStart start))
                return "";
            return start == OctaveStart.OneHigher ? Strings.ScaleOctaveHighter : Strings.ScaleOctaveLowest;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

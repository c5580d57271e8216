using System;
using System.Globalization;
using ralnoVel.Core.Attributes;
using Xamarin.Forms;

namespace ralnoVel.Core.Converter
{
    /// <summary>
    /// Negates a bool, both ways; anything that is not a bool counts as false.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class NotConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}

using System;
using System.Globalization;
using ralnoVel.Core.Attributes;
using Xamarin.Forms;

namespace ralnoVel.Core.Converter
{
    /// <summary>
    /// The opposite of IsNullOrEmpty: true for a non-empty string, a collection with items or any
    /// other value.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class NotNullOrEmpty : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)new IsNullOrEmpty().Convert(value, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

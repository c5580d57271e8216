using System;
using System.Globalization;
using Xamarin.Forms;

namespace ScaleTrainer.Converters
{
    /// <summary>
    /// Shows an enabled control at full opacity and dims a disabled one to half.
    /// </summary>
    public class EnabledToOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool enabled && enabled ? 1.0 : 0.5;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

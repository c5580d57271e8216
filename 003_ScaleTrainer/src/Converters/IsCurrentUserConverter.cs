/*
 * Binding converter that compares a user id with the current user id, asking DatabaseService for
 * it on every conversion; converting back throws.
 */
using System;
using System.Globalization;
using ScaleTrainer.Services;
using Xamarin.Forms;

namespace ScaleTrainer.Converters
{
    /// <summary>
    /// True when the user id is the current user's.
    /// </summary>
    public class IsCurrentUserConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not an int gives false.
            return value is int id && id == DatabaseService.Instance().GetCurrentUserId();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * Binding converter that compares a syllabus id with the current user's syllabus, asking
 * DatabaseService for the current user on each conversion; converting back throws.
 */
using System;
using System.Globalization;
using ScaleTrainer.Services;
using Xamarin.Forms;

namespace ScaleTrainer.Converters
{
    /// <summary>
    /// True when the syllabus id is the current user's syllabus.
    /// </summary>
    public class IsUsersActiveSyllabusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var user = DatabaseService.Instance().GetCurrentUser();
            // No current user, or a value that is not an int, gives false.
            return user != null && value is int id && id == user.CurrentSyllabusId;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * A one-way converter that gives true for null, an empty string or an empty sequence, and false
 * for everything else.
 */
using System;
using System.Collections;
using System.Globalization;
using ralnoVel.Core.Attributes;
using Xamarin.Forms;

namespace ralnoVel.Core.Converter
{
    /// <summary>
    /// True for null, an empty string or a collection with no items.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class IsNullOrEmpty : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return true;
            if (value is string s)
                return s.Length == 0;
            // Only the first item is requested, so a long sequence is not walked. Any other type,
            // e.g. an int 0, gives false.
            if (value is IEnumerable e)
                return !e.GetEnumerator().MoveNext();
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

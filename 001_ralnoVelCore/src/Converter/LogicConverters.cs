/*
 * One-way converters for bindings. NotNullConverter tests for null, and the LogicConverter family
 * combines the bound bool with a bool ConverterParameter, each subclass supplying only its Join
 * rule. None of them converts back.
 */
using System;
using System.Globalization;
using ralnoVel.Core.Attributes;
using Xamarin.Forms;

namespace ralnoVel.Core.Converter
{
    /// <summary>
    /// True when the value is not null.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class NotNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Base of the converters that join the bound bool with the bool given as ConverterParameter;
    /// anything that is not a bool counts as false.
    /// </summary>
    public abstract class LogicConverter : IValueConverter
    {
        /// <summary>
        /// Receives both inputs already reduced to bool. A ConverterParameter written as the text
        /// True in XAML arrives as a string, not a bool, and so counts as false.
        /// </summary>
        protected abstract bool Join(bool value, bool parameter);

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Pattern matching turns null, non-bool values and false alike into false. For
            // example, value true with a null parameter gives false from AndConverter and true
            // from OrNotConverter.
            return Join(value is bool v && v, parameter is bool p && p);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    [Preserve(AllMembers = true)]
    public class AndConverter : LogicConverter
    {
        protected override bool Join(bool value, bool parameter) => value && parameter;
    }

    [Preserve(AllMembers = true)]
    public class AndNotConverter : LogicConverter
    {
        protected override bool Join(bool value, bool parameter) => value && !parameter;
    }

    [Preserve(AllMembers = true)]
    public class OrConverter : LogicConverter
    {
        protected override bool Join(bool value, bool parameter) => value || parameter;
    }

    [Preserve(AllMembers = true)]
    public class OrNotConverter : LogicConverter
    {
        protected override bool Join(bool value, bool parameter) => value || !parameter;
    }
}

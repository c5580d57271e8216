/*
 * Binding converter that turns an octave count into localised text. One octave gets the singular
 * string, and two or three fill the number into the plural string. Anything else, including null
 * or a non-octave value, becomes an empty string. Converting back is not supported and throws.
 */
using System;
using System.Globalization;
using ralnoVel.Core.Attributes;
using Xamarin.Forms;
using ralnoVel.Core.Enums.Music;
using ScaleTrainer.Resources;

namespace ralnoVel.Core.Converter
{
    [Preserve(AllMembers = true)]
    public class OctaveTypeToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value is OctaveType) // convert to string
            {
                OctaveType type = (OctaveType) value;
                switch (type)
                {
                    case OctaveType.Octave1:
                        return Strings.OctaveLong;
                    case OctaveType.Octave2:
                        return string.Format(Strings.OctavesLong, 2);
                    case OctaveType.Octave3:
                        return string.Format(Strings.OctavesLong, 3);
                }
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

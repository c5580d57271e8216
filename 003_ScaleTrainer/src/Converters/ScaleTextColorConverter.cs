/*
 * Turns a scale type into a label color based on the syllabus scales that the database service
 * returns. A matching scale gives black, no match gives dark gray, and a null value gives red.
 * When a parameter is given, the match also requires the tonic of the KeyItem bound to that view.
 */
using System;
using System.Linq;
using ralnoVel.Core.Extensions.Music;
using ralnoVel.Core.Model.Music;
using ScaleTrainer.Database;
using ScaleTrainer.Interfaces;
using ScaleTrainer.ViewModel;
using Xamarin.Forms;

namespace ScaleTrainer.Converters
{
    public class ScaleTextColorConverter : IValueConverter
    {
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding works one way only; converting back always throws.
            throw new NotSupportedException();
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Each conversion fetches the service and queries the scale list again, which costs
            // one query per bound item.
            var dbService = DependencyService.Get<IDatabaseService>();

            if (value == null)
                return Color.Red;
            // The value must be a boxed ScaleType; any other type throws InvalidCastException.
            var type = (ralnoVel.Core.Enums.Music.ScaleType)value;

            if (parameter == null)
            {
                var matches = dbService.GetSyllabusScales().Where(s => s.Type == type).ToList();
                if (matches.Count > 0)
                    return Color.Black;
                return Color.DarkGray;
            }
            else
            {
                // The parameter must be a View. If its BindingContext is not a KeyItem, keyItem is
                // null, and the filter throws as soon as it reaches a scale; an empty scale list
                // still returns dark gray.
                var view = (Xamarin.Forms.View)parameter;
                var keyItem = view.BindingContext as ScaleKeyViewModel.KeyItem;
                
                var matches = dbService.GetSyllabusScales().Where(s => s.Tonic == keyItem.Note && s.Type == type).ToList();
                if (matches.Count > 0)
                    return Color.Black;

                
                return Color.DarkGray;
            }
        }
    }
}

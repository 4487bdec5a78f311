/*
 * WPF value converter that yields a height of 0 when the bound value is a boxed int and 40 for
 * anything else, including null; converting back always returns null.
 */
using System;
using System.Windows.Data;

namespace Lorvolin.FaceMatching.Pages
{
    public class FMUnitVerToHeight : IValueConverter
    {
        public object Convert(object value  // source value
            , Type targetType   // property type
            , object parameter  // optional paremter
            , System.Globalization.CultureInfo culture)
        {
            double height = 40;
            // Only an int matches here, so a long, double or numeric string still gets 40.
            if (value is int)
            {
                height = 0;
            }
            return height;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}

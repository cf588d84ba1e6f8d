using System;
using System.Globalization;
using Xamarin.Forms;

namespace com.draravo.mobile.gastracker.Converters
{
    /// <summary>
    /// Declared in App.xaml; no binding goes through it, so it hands the value on unchanged.
    /// </summary>
    public class IdToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}

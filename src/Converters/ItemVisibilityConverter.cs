using System;
using System.Globalization;
using Xamarin.Forms;

namespace com.draravo.mobile.gastracker.Converters
{
    /// <summary>
    /// Hands on the appearing item of a ListView's ItemAppearing event.
    /// </summary>
    public class ItemVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as ItemVisibilityEventArgs)?.Item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

using System;
using System.Globalization;
using Xamarin.Forms;

namespace com.draravo.mobile.gastracker.Converters
{
    /// <summary>
    /// Hands on the tapped item of a ListView's ItemTapped event.
    /// </summary>
    public class ItemTappedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as ItemTappedEventArgs)?.Item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

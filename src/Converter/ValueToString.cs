using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Windows.Data;

namespace MCDx7000_FactorySettingsEditor.Converter
{
    /// <summary>
    /// Shows IPAddress, Resolution and Cropping values as text in the grid and turns the edited
    /// text back into the column's type.
    /// </summary>
    public class ValueToString : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString();
        }

        /// <summary>
        /// Four comma-separated numbers give a Cropping, two a Resolution, as their ToString writes them.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = (string)value;
            if (targetType == typeof(IPAddress))
                return IPAddress.Parse(text);

            ushort[] numbers = text.Split(',').Select(number => ushort.Parse(number.Trim())).ToArray();
            if (numbers.Length == 4)
                return new Cropping(numbers[0], numbers[1], numbers[2], numbers[3]);
            return new Resolution(numbers[0], numbers[1]);
        }
    }
}

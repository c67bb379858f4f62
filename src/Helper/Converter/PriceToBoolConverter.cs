/*
 * Binding converter that gives true for a missing, blank or exactly "0.000" price string, and for
 * any value that is not a string, and false otherwise. ConvertBack maps false or a non-bool to an
 * empty string and true to "true".
 */
using System;

namespace TorroRel.Helper.Converter
{
    class PriceToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(value is string price)
            {
                // The test is on the text, so "0.00" or "0,000" count as real prices and give
                // false.
                if (string.IsNullOrWhiteSpace(price) || price == "0.000") return true;
                else return false;
            }
            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if(value is bool x)
            {
                if (x == false) return string.Empty;
                return "true";
            }
            return string.Empty;
        }
    }
}

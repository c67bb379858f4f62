/*
 * Three one-way converters slice the text form of a value for display. PriceConverter keeps the
 * part up to two decimals and PriceConverterTenth returns what follows, so together they split
 * "1.789" into "1.78" and "9". SubStringConverter takes the single character at index 4. Every
 * ConvertBack returns its input unchanged.
 */
namespace TorroRel.Helper
{
    using System;
    using System.Globalization;

    public class SubStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Index 4 exists only from five characters on: "1.789" gives "9", while the
            // four-character "1.78" gives an empty string.
            if (value.ToString().Length > 4)
            {
                return value.ToString().Substring(4, 1);
            }
            else
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

    public class PriceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // Keeps up to two digits after the dot, so "1.789" gives "1.78" and "1.8" stays
                // "1.8". Without a dot, IndexOf returns -1 and at most the first two characters
                // come back.
                return value.ToString().Substring(0, Math.Min(value.ToString().Length, value.ToString().IndexOf('.') + 3));
            }
            else
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

    public class PriceConverterTenth : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With no dot, IndexOf returns -1, so the cut falls at index 2: "1789" gives "89", and
            // a value of two characters or fewer gives an empty string.
            if (value != null)
            {
                // Returns the rest after two decimals, so "1.789" gives "9" and "1.8" gives "".
                return value.ToString().Substring(Math.Min(value.ToString().Length, value.ToString().IndexOf('.') + 3));
            }
            else
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}

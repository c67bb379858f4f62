/*
 * One-way converter that shortens long strings for display. ConvertBack always throws
 * NotSupportedException.
 */
namespace TorroRel.Helper
{
    using System;
    using System.Globalization;

    public class EvseIdShortenerConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only strings over ten characters are cut: the twelve-character "ABCDE12VWXYZ"
            // becomes "ABCDE...VWXYZ". Anything else passes through unchanged.
            if (value is string evseid && evseid.Length > 10)
            {
                return $"{evseid.Substring(0, 5)}...{evseid.Substring(evseid.Length - 5)}";
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

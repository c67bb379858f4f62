namespace TorroRel.Helper
{
    using System;
    using System.Globalization;
    using TorroRel.Models;

    public class GetCurrentThemedColorStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The name of the card's colour resource: a card whose second number part contains
            // "469" is not a LANTALOR card (as Card_VM decides), so it gets the green.
            if (value is Card card && card.CardNumber?[1]?.Contains("469") == true)
            {
                return "Alsaren_Green";
            }
            return "LANTALOR_Yellow";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * Negates nullable boolean binding values, the same way in both directions.
 */
using System;
using Microsoft.Maui.Controls;

namespace TorroRel.Helper {
    public class InverseBoolConverter : IValueConverter {
        public object? Convert(object? value, Type? targetType, object? parameter, System.Globalization.CultureInfo? culture) {
            // Null stays null through lifted negation, while a non-boolean value throws
            // InvalidCastException on the cast.
            return !(bool?)value;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo? culture) {
            return !(bool?)value;
        }
    }
}

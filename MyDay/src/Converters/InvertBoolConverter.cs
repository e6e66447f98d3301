/*
 * Negates a bool for MAUI bindings in both directions, so one flag can drive the opposite state.
 */
using Microsoft.Maui.Controls;
using System;
using System.Globalization;

namespace MyDay.Converters;
public class InvertBoolConverter : IValueConverter
{
    /// <summary>
    /// The cast throws unless value is a bool.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => Invert((bool)value);
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Invert((bool)value);
    private bool Invert(bool val) => !val;
}

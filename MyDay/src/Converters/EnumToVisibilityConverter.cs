using Microsoft.Maui.Controls;
using MyDay.Controls;
using System;
using System.Globalization;

namespace MyDay.Converters;
/// <summary>
/// Visible for an ActionButtonIcon or ActionButtonImage other than None.
/// </summary>
public class EnumToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value switch
        {
            ActionButtonIcon icon => icon != ActionButtonIcon.None,
            ActionButtonImage image => image != ActionButtonImage.None,
            _ => false
        };
    // Bound one way only: nothing is written back.
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
}

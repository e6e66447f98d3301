using Microsoft.Maui.Controls;
using MyDay.Controls;
using System;
using System.Globalization;

namespace MyDay.Converters;
/// <summary>
/// An ActionButtonImage to its image file ("profile.png"); None gives no image.
/// </summary>
public class EnumToImageConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is ActionButtonImage image && image != ActionButtonImage.None ? ImageSource.FromFile($"{image.ToString().ToLowerInvariant()}.png") : null;
    // Bound one way only: nothing is written back.
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
}

using Microsoft.Maui.Controls;
using MyDay.Controls;
using System;
using System.Globalization;

namespace MyDay.Converters;
/// <summary>
/// An ActionButtonIcon or ActionButtonImage to its image file ("forward.png"); None gives no image.
/// </summary>
public class EnumToIconConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
        value is ActionButtonIcon or ActionButtonImage && value.ToString() != "None" ? ImageSource.FromFile($"{value.ToString()!.ToLowerInvariant()}.png") : null;
    // Bound one way only: nothing is written back.
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
}

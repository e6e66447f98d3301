using System.Collections;
using System.Globalization;
using MyDay.Models;

namespace MyDay.CustomControls;

/// <summary>
/// Turns a list of todos into the column definitions of a grid: the first column is as wide as
/// the longest title, the others (ConverterParameter gives the column count) share the rest.
/// </summary>
public class LongestItemConverter : IValueConverter
{
    const double CharWidth = 8;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        int longest = (value as IEnumerable)?.OfType<Todo>().Select(t => t.Title?.Length ?? 0).DefaultIfEmpty().Max() ?? 0;
        var columns = new ColumnDefinitionCollection();

        for (int i = 0; i < System.Convert.ToInt32(parameter ?? 1, CultureInfo.InvariantCulture); i++)
            columns.Add(new ColumnDefinition(i == 0 ? new GridLength(longest * CharWidth) : GridLength.Star));

        return columns;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}

/*
 * Builds a seven-column grid of rounded cells in the constructor, one cell for each day of the
 * week that contains today. Each cell's labels and dot are bound to that day's CalendarModel. The
 * dates are worked out once, when the view is constructed.
 */
using System.Globalization;
using Microsoft.Maui.Controls.Shapes;

namespace MyDay.Controls;

/// <summary>
/// A strip of the current week's days, from the culture's first day of the week; a dot marks today.
/// </summary>
public class CalendarView : ContentView
{
    public CalendarView()
    {
        var today = DateTime.Today;
        // This steps back to the culture's first weekday. With Monday first and today Thursday, (7
        // + (4 − 1)) % 7 = 3 days back. With today Sunday, (7 + (0 − 1)) % 7 = 6 days back. The
        // added 7 keeps the difference from going negative before the modulo.
        var firstDay = today.AddDays(-((7 + (today.DayOfWeek - CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek)) % 7));
        var days = Enumerable.Range(0, 7)
            .Select(i => new CalendarModel { Date = firstDay.AddDays(i), IsCurrentDate = firstDay.AddDays(i) == today })
            .ToList();

        var strip = new Grid { ColumnSpacing = 8 };
        foreach (var day in days)
        {
            var dayName = new Label { FontSize = 12, HorizontalOptions = LayoutOptions.Center, TextColor = Color.FromArgb("#929292") };
            dayName.SetBinding(Label.TextProperty, new Binding(nameof(CalendarModel.Date), stringFormat: "{0:ddd}"));

            var dayNumber = new Label { FontSize = 18, HorizontalOptions = LayoutOptions.Center };
            dayNumber.SetBinding(Label.TextProperty, new Binding(nameof(CalendarModel.Date), stringFormat: "{0:%d}"));

            var todayDot = new Ellipse { Fill = Brush.White, HeightRequest = 4, WidthRequest = 4, HorizontalOptions = LayoutOptions.Center };
            todayDot.SetBinding(IsVisibleProperty, nameof(CalendarModel.IsCurrentDate));

            strip.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
            // Count − 1 puts the cell in the column just added, and BindingContext = day makes its
            // bindings resolve against that day.
            strip.Add(new Border
            {
                BindingContext = day,
                BackgroundColor = Color.FromArgb("#2D2D2D"),
                Stroke = Colors.Transparent,
                StrokeShape = new RoundRectangle { CornerRadius = 10 },
                Content = new VerticalStackLayout
                {
                    Spacing = 4,
                    VerticalOptions = LayoutOptions.Center,
                    Children = { dayName, dayNumber, todayDot }
                }
            }, strip.ColumnDefinitions.Count - 1);
        }
        Content = strip;
    }
}

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Application = Microsoft.Maui.Controls.Application;
using RoundRectangle = Microsoft.Maui.Controls.Shapes.RoundRectangle;

namespace MyDay;

public partial class WelcomePage : ContentPage
{
 private DataTemplate CreateIndicatorTemplate()
 {
 // The factory runs once per item, so each indicator gets its own Border.
 return new DataTemplate(() => new Border
 {
 HorizontalOptions = LayoutOptions.Center,
 Stroke = new SolidColorBrush(FindResource("PrimaryGreenColor") as Color),
 Style = FindResource("IndicatorShapeStyle") as Style,
 StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(25) }
 });
 }

 /// <summary>
 /// Page resources win over application ones; a missing key, or no current application, returns
 /// null, leaving Style unset and Stroke without a colour.
 /// </summary>
 private object FindResource(string key)
 {
 if (Resources != null && Resources.TryGetValue(key, out object pageValue))
 return pageValue;

 return Application.Current?.Resources.TryGetValue(key, out object appValue) == true
 ? appValue
 : null;
 }
}

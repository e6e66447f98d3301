/*
 * Builds the visual template for each row of the task list: a rounded dark card inside a swipe
 * view, whose right-side swipe item routes to the page's SwipeViewItem_Invoked handler. The card
 * shows the item as its title, a details row of fixed time and priority text, and an empty
 * circular check outline on the right.
 */
using MyDay.Controls;
using MyDay.Services;
using Plugin.Maui.Audio;
using Microsoft.Maui.Controls.Shapes;

namespace MyDay;

public partial class TasksPage : ContentPage
{
    private DataTemplate CreateTaskItemTemplate()
    {
        // The factory lambda runs for each row the list realizes, so every row gets its own
        // controls and its own handler subscription rather than sharing instances.
        return new DataTemplate(() =>
        {
            var deleteItem = new SwipeItemView
            {
                Content = new Frame
                {
                    Margin = new Thickness(12, 0, 0, 0),
                    BackgroundColor = Color.FromArgb("#FF5858"),
                    Content = new Image
                    {
                        HeightRequest = 30,
                        Source = ImageSource.FromFile("bin.png")
                    }
                }
            };
            // The sender passed to the handler is this per-row swipe item, whose binding context
            // is inherited from the row.
            deleteItem.Invoked += SwipeViewItem_Invoked;

            var titleLabel = new Label
            {
                FontFamily = GetFontResource("HVMedium"),
                FontSize = Device.GetNamedSize(NamedSize.Subtitle, typeof(Label))
            };
            // Binding to "." uses the whole bound item as the text, so each list element is shown
            // by its own value rather than by a property.
            titleLabel.SetBinding(Label.TextProperty, new Binding("."));

            var details = new HorizontalStackLayout
            {
                Spacing = 12,
                Children =
                {
                    new Label
                    {
                        // The time, dot and priority text are literals, so every row shows the
                        // same details regardless of its item.
                        FontFamily = GetFontResource("HVRegular"),
                        Text = "02:30 PM",
                        TextColor = Color.FromArgb("#ABABAB")
                    },
                    new Ellipse
                    {
                        Fill = Brush.Red,
                        HeightRequest = 4,
                        HorizontalOptions = LayoutOptions.Start,
                        Stroke = Brush.Red,
                        StrokeThickness = 4,
                        WidthRequest = 4
                    },
                    new Label
                    {
                        FontFamily = GetFontResource("HVRegular"),
                        Text = "High Priority",
                        TextColor = Color.FromArgb("#ABABAB")
                    }
                }
            };

            var checkFrame = new Frame
            {
                BackgroundColor = Colors.Transparent,
                BorderColor = Color.FromArgb("#5F5F5F"),
                CornerRadius = 50,
                HeightRequest = 20,
                WidthRequest = 20
            };
            // Column 1 is the Auto column, so the circle takes only its 20-unit width while the
            // text stack, left in column 0, fills the remaining star width.
            Grid.SetColumn(checkFrame, 1);

            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Auto)
                },
                Children =
                {
                    new VerticalStackLayout
                    {
                        Spacing = 8,
                        Children = { titleLabel, details }
                    },
                    checkFrame
                }
            };

            // RightItems are revealed by swiping the row from right to left, exposing the red
            // delete item beside the card.
            return new SwipeView
            {
                RightItems = new SwipeItems { deleteItem },
                Content = new Frame
                {
                    Margin = new Thickness(0, 6),
                    BackgroundColor = Color.FromArgb("#2D2D2D"),
                    CornerRadius = 10,
                    Content = grid
                }
            };
        });
    }
}

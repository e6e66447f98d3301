/*
 * Builds the new-task bottom sheet as a data template: an outer padded grid wraps an inner grid
 * whose first row holds the close button, centred title and done button, then a fixed 16-unit gap,
 * then the task name field. Both buttons hand their clicks to the page's own handlers, so the
 * sheet's entry and buttons work with page code rather than with each other.
 */
namespace MyDay;

public partial class TasksPage: ContentPage
{
    /// <summary>
    /// The expression body returns a fresh DataTemplate on each read, and its factory builds new
    /// views, with new handler subscriptions, each time the template is instantiated.
    /// </summary>
    private DataTemplate NewTaskBottomSheetTemplate => new(() =>
    {
        var closeButton = new ImageButton
        {
            HeightRequest = 20,
            HorizontalOptions = LayoutOptions.Start,
            Source = ImageSource.FromFile("close_red.png"),
            VerticalOptions = LayoutOptions.Start
        };
        closeButton.Clicked += CloseBottomSheetBtn_Clicked;

        var doneButton = new ImageButton
        {
            HeightRequest = 20,
            HorizontalOptions = LayoutOptions.End,
            Source = ImageSource.FromFile("done.png"),
            VerticalOptions = LayoutOptions.Start
        };
        doneButton.Clicked += CreateTaskBottomSheetBtn_Clicked;

        var fieldsLayout = new VerticalStackLayout
        {
            Margin = new Thickness(0, 16, 0, 0),
            Spacing = 24,
            VerticalOptions = LayoutOptions.FillAndExpand
        };
        Grid.SetRow(fieldsLayout, 2);
        // The sheet is bound to the page's view model: what is typed here is the NewTask that done adds.
        var newTaskEntry = new Entry { Placeholder = "Task name", TextColor = Colors.White };
        // The path is a plain string resolved against the entry's binding context; nameof only
        // keeps its spelling in step with the property.
        newTaskEntry.SetBinding(Entry.TextProperty, nameof(TasksViewModel.NewTask));
        fieldsLayout.Children.Add(newTaskEntry);

        // The resource indexer throws if the key is absent, and the cast throws if the value is
        // not a Color, when the template is instantiated.
        return new Grid
        {
            BackgroundColor = (Color)App.Current!.Resources["PrimaryBGBottomSheet"],
            Padding = new Thickness(24),
            Children =
            {
                new Grid
                {
                    // The buttons and title keep the default row 0 and sit apart by their Start,
                    // Center and End options; row 2, set on the fields above, is the star row that
                    // takes the remaining height.
                    RowDefinitions = new RowDefinitionCollection
                    {
                        new(GridLength.Auto),
                        new(16),
                        new(GridLength.Star)
                    },
                    Children =
                    {
                        closeButton,
                        new Label
                        {
                            FontFamily = (string)App.Current.Resources["HVBold"],
                            FontSize = Device.GetNamedSize(NamedSize.Subtitle, typeof(Label)),
                            HorizontalOptions = LayoutOptions.Center,
                            Text = "New Task",
                            TextColor = Color.FromRgba(193, 193, 193, 255),
                            VerticalOptions = LayoutOptions.Start
                        },
                        doneButton,
                        fieldsLayout
                    }
                }
            }
        };
    });
}

/*
 * Builds the item template for completed steps in code, alongside the page's constructor and a
 * color lookup. The constructor sets the view model as binding context before loading the XAML.
 * Each row the template creates binds its label to the item's Title and takes its green accent
 * from resources through GetPrimaryGreenColor. It also wires tap recognizers to two handlers on
 * the page: the inner grid, check circle and title share the uncomplete handler, while the round
 * minus border gets the remove handler.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Maui.Controls.Shapes;
using MyDay.ViewModels;
using Microsoft.AppCenter.Analytics;
using MyDay.Controls;
using Plugin.Maui.Audio;

namespace MyDay.Views;

public partial class TodosDetailPage : ContentPage
{
    /// <summary>
    /// Static, so one value is shared by every instance of the page; SetSelectedIndex writes it
    /// directly with no range check.
    /// </summary>
    public static int SelectedIndex = 0;

    public static void SetSelectedIndex(int index) => SelectedIndex = index;

    public TodosDetailPage(TodosViewModel viewModel)
	{
        ViewModel = viewModel;
        // The binding context is set before InitializeComponent so that bindings declared in the
        // XAML resolve against the view model as soon as elements are created.
        BindingContext = ViewModel;
		InitializeComponent();
    }

    private Color GetPrimaryGreenColor()
    {
        // Page-level resources take precedence; if the key is missing there, the application-wide
        // dictionary is read, and its indexer throws if the key is absent as well. The stored
        // value must be a Color for either cast to succeed.
        if (Resources.TryGetValue("PrimaryGreenColor", out var value))
            return (Color)value;
        return (Color)Application.Current.Resources["PrimaryGreenColor"];
    }

    // Row for a completed step: tapping it marks the step as not done, the minus button removes it.
    private DataTemplate CreateCompletedStepTemplate() => new DataTemplate(() =>
    {
        // Three columns: the step card fills the remaining width, then a fixed 6-unit gap, then
        // the minus button sized to its content (32 wide).
        var rowGrid = new Grid
        {
            Margin = new Thickness(-2, 0, 0, 0),
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(new GridLength(6)),
                new ColumnDefinition(GridLength.Auto)
            }
        };

        var stepBorder = new Border
        {
            Padding = new Thickness(14),
            BackgroundColor = Color.FromArgb("#242424"),
            Opacity = 0.6,
            Stroke = Brush.Transparent,
            VerticalOptions = LayoutOptions.Center,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(8) }
        };

        var stepGrid = new Grid
        {
            Padding = new Thickness(0, 3),
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star)
            },
            ColumnSpacing = 12,
            VerticalOptions = LayoutOptions.Center
        };
        // The inner grid, the check circle and the title each get their own recognizer pointing at
        // the same handler, so the sender passed to it depends on which element was hit.
        var gridTap = new TapGestureRecognizer();
        gridTap.Tapped += UncompleteStep_Tapped;
        stepGrid.GestureRecognizers.Add(gridTap);

        // Resolved each time the factory runs, so once per created row.
        var primaryGreen = GetPrimaryGreenColor();
        var checkBorder = new Border
        {
            BackgroundColor = primaryGreen,
            HeightRequest = 16,
            HorizontalOptions = LayoutOptions.Center,
            Stroke = primaryGreen,
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 16,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(10) }
        };
        Grid.SetColumn(checkBorder, 0);
        var checkTap = new TapGestureRecognizer();
        checkTap.Tapped += UncompleteStep_Tapped;
        checkBorder.GestureRecognizers.Add(checkTap);
        checkBorder.Content = new Image
        {
            HeightRequest = 16,
            HorizontalOptions = LayoutOptions.Center,
            Source = ImageSource.FromFile("check_teal.png"),
            WidthRequest = 16
        };
        stepGrid.Children.Add(checkBorder);

        var titleLabel = new Label
        {
            Margin = new Thickness(0, 2, 0, 0),
            TextDecorations = TextDecorations.Strikethrough,
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center
        };
        Grid.SetColumn(titleLabel, 1);
        // The path resolves against each row's binding context, which is the step item the list
        // assigns, not the page's view model.
        titleLabel.SetBinding(Label.TextProperty, new Binding("Title", BindingMode.OneWay));
        var titleTap = new TapGestureRecognizer();
        titleTap.Tapped += UncompleteStep_Tapped;
        titleLabel.GestureRecognizers.Add(titleTap);
        stepGrid.Children.Add(titleLabel);

        stepBorder.Content = stepGrid;
        rowGrid.Children.Add(stepBorder);

        var removeBorder = new Border
        {
            BackgroundColor = Color.FromArgb("#392B2B"),
            HeightRequest = 32,
            HorizontalOptions = LayoutOptions.Start,
            Stroke = new SolidColorBrush(Color.FromArgb("#392B2B")),
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 32,
            StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(25) }
        };
        Grid.SetColumn(removeBorder, 2);
        var removeTap = new TapGestureRecognizer();
        removeTap.Tapped += RemoveStepBtn_Tapped;
        removeBorder.GestureRecognizers.Add(removeTap);
        removeBorder.Content = new Label
        {
            Margin = new Thickness(0),
            FontSize = 24,
            HorizontalOptions = LayoutOptions.Center,
            HorizontalTextAlignment = TextAlignment.Center,
            Text = "-",
            TextColor = Color.FromArgb("#FF7676"),
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center
        };
        rowGrid.Children.Add(removeBorder);

        // Each call builds a fresh element tree, so rows share only the handler methods.
        return rowGrid;
    });
}

/*
 * Builds in code the view for one task entry. The view is a dark card holding the bound title,
 * fixed time and priority text, and an empty check circle, wrapped in a swipe view whose
 * right-side delete item calls SwipeViewItem_Invoked. Font families are looked up by resource key,
 * with the page checked before the application.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;

namespace MyDay;

public partial class TasksPage : ContentPage
{
	/// <summary>
	/// Each call builds a new, unshared view tree, so every entry gets its own controls and its own
	/// Invoked subscription.
	/// </summary>
	private object LoadTaskItemTemplate()
	{
		var deleteIcon = new Image
		{
			HeightRequest = 30.0,
			Source = ImageSource.FromFile("bin.png")
		};

		var deleteFrame = new Frame
		{
			Margin = new Thickness(12.0, 0, 0, 0),
			BackgroundColor = Color.FromArgb("#FF5858"),
			Content = deleteIcon
		};

		var deleteItem = new SwipeItemView { Content = deleteFrame };
		deleteItem.Invoked += SwipeViewItem_Invoked;

		var rightItems = new SwipeItems();
		rightItems.Add(deleteItem);

		var titleLabel = new Label
		{
			FontFamily = GetFontResource("HVBold"),
			FontSize = 18.0
		};
		// The "." path binds to the binding context itself, so the title shows the item's text
		// form.
		titleLabel.SetBinding(Label.TextProperty, new Binding("."));

		var timeLabel = new Label
		{
			FontFamily = GetFontResource("HVRegular"),
			Text = "02:30 PM",
			TextColor = Color.FromArgb("#ABABAB")
		};

		var priorityDot = new Ellipse
		{
			Fill = Brush.Red,
			HeightRequest = 4.0,
			HorizontalOptions = LayoutOptions.Start,
			Stroke = Brush.Red,
			StrokeThickness = 4.0,
			WidthRequest = 4.0
		};

		var priorityLabel = new Label
		{
			FontFamily = GetFontResource("HVRegular"),
			Text = "High Priority",
			TextColor = Color.FromArgb("#ABABAB")
		};

		var priorityRow = new HorizontalStackLayout { Spacing = 6.0 };
		priorityRow.Children.Add(priorityDot);
		priorityRow.Children.Add(priorityLabel);

		var details = new VerticalStackLayout();
		details.Children.Add(timeLabel);
		details.Children.Add(priorityRow);
		Grid.SetRow(details, 1);

		// A corner radius of 50 on an 18 by 18 frame rounds it into a circle.
		var checkCircle = new Frame
		{
			BackgroundColor = Colors.Transparent,
			BorderColor = Color.FromArgb("#5F5F5F"),
			CornerRadius = 50f,
			HeightRequest = 18.0,
			HorizontalOptions = LayoutOptions.End,
			WidthRequest = 18.0
		};
		Grid.SetRow(checkCircle, 2);

		// The title sits in row 0 by default and gets whatever height is left of the 100 units
		// after row 1's fixed 12 and row 2's auto height.
		var grid = new Grid
		{
			HeightRequest = 100.0,
			RowDefinitions =
			{
				new RowDefinition(GridLength.Star),
				new RowDefinition(new GridLength(12.0)),
				new RowDefinition(GridLength.Auto)
			}
		};
		grid.Children.Add(titleLabel);
		grid.Children.Add(details);
		grid.Children.Add(checkCircle);

		var card = new Frame
		{
			Margin = new Thickness(0),
			Padding = new Thickness(18.0),
			BackgroundColor = Color.FromArgb("#2D2D2D"),
			CornerRadius = 10f,
			Content = grid
		};

		return new SwipeView
		{
			RightItems = rightItems,
			Content = card
		};
	}

	private string GetFontResource(string key)
	{
		// A page-level key wins over an application-level one. A missing key or a non-string value
		// yields null.
		if (Resources != null && Resources.TryGetValue(key, out var pageValue))
			return pageValue as string;
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
			return appValue as string;
		return null;
	}
}

/*
 * Code-behind for the tasks page. It takes TasksViewModel from CoreApp as its binding context and
 * installs the list and grid item templates built in the other partial files. Tasks are handled as
 * strings: a confirmed swipe-delete removes the swiped item's title, and the sheet's done button
 * inserts NewTask at the top. The toggle switches the collection's template and layout between
 * list and grid.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using MyDay.ViewModels;
using MyDay.Extensions;

namespace MyDay;

public partial class TasksPage : ContentPage
{

	#region Fields
	TasksViewModel tasksVM;
	/// <summary>
	/// False means the list template and vertical layout are showing; each tap on the toggle flips
	/// it.
	/// </summary>
	bool isGridView;
	#endregion

	public TasksPage()
	{
		tasksVM = CoreApp.Instance.GetService<TasksViewModel>();
		BindingContext = tasksVM;
		InitializeComponent();
		// The XAML names the item templates; their rows are built in code
		TaskListViewDataTemplate.LoadTemplate = CreateTaskItemTemplate().LoadTemplate;
		TaskGridViewDataTemplate.LoadTemplate = LoadTaskItemTemplate;
	}


	async void SwipeViewItem_Invoked(object sender, EventArgs e)
	{
		if (await DisplayAlert("Remove the Task", "Are you sure you want to delete this task permanently?", "Confirm", "Cancel"))
		{
			if (sender is SwipeItemView swipedItem && swipedItem.BindingContext is string taskTitle)
			{
				tasksVM.Tasks.Remove(taskTitle);
			}
		}
	}

	void GridViewToggleBtn_Tapped(object sender, TappedEventArgs e)
	{
		// Switch view
		if (!isGridView)
		{
			TasksCollectionView.ItemTemplate = TaskGridViewDataTemplate;
			TasksCollectionView.ItemsLayout = GridLayout;
			GridViewToggleBtn.Opacity = 1;
			isGridView = true;
		}
		else
		{
			TasksCollectionView.ItemTemplate = TaskListViewDataTemplate;
			TasksCollectionView.ItemsLayout = VerticalLayout;
			GridViewToggleBtn.Opacity = 0.6;
			isGridView = false;
		}
	}

	void CloseBottomSheetBtn_Clicked(object sender, EventArgs e)
	{
		this.HideBottomSheet();
	}

	void CreateTaskBottomSheetBtn_Clicked(object sender, EventArgs e)
	{
		this.HideBottomSheet();
		// Only a null NewTask is skipped, so any string, even an empty one, is inserted as the
		// first task.
		if (tasksVM.NewTask is string taskTitle)
		{
			tasksVM.Tasks.Insert(0, taskTitle);
			tasksVM.NewTask = string.Empty;
			TasksCollectionView.ScrollTo(0);
		}
	}

	View GetBottomSheetView(DataTemplate template, object bindingContext)
	{
		var view = (View)template.CreateContent();
		view.BindingContext = bindingContext;
		return view;
	}

	void OpenNewTaskSheetBtn_Clicked(object sender, EventArgs e)
	{
		// Open the NewTask Bottom Sheet
		this.ShowBottomSheet(GetBottomSheetView(NewTaskBottomSheetTemplate, BindingContext), true);
	}
}

using System.Reactive.Linq;
using TORLERO.Core.Extensions;
using System.Collections.ObjectModel;
using MyDay.Models;
using MyDay.Constants;

namespace MyDay.Views;

public partial class TodosPage
{
    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // Local todos first; a logged-in user's are then merged with the API by TodosViewModel.
        if (ViewModel.AppState.IsLoggedIn)
            MessagingCenter.Instance.Send(this, MessageStrings.SYNC_AND_CACHE);
        else
            await ViewModel.LoadOfflineTasks(true);
    }

    private async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
    {
        var todos = await ViewModel.LoadOfflineTasks();

        // The text at the end of the load, not e.NewTextValue: a load for an older text may end last.
        if (!string.IsNullOrEmpty(suchfeld.Text))
            ViewModel.Todos = new ObservableCollection<Todo>(todos.Where(t => t.Title?.Contains(suchfeld.Text, StringComparison.OrdinalIgnoreCase) == true));
    }

    private async void ToDoList_SelectionChanged(object sender, SelectedItemChangedEventArgs e)
    {
        if (e.SelectedItem is Todo todo)
        {
            ToDoList.SelectedItem = null;
            await ViewModel.OpenTodoCommand.ExecuteAsync(todo);
        }
    }
}
